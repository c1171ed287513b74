/*
 * Extends IServiceProvider with generic and Try lookups, registration by type, and a Contains
 * check.
 */
using System;

namespace VALRELIO.Runtime.Ioc
{
    public interface IServiceProvider2 : IServiceProvider
    {
        T GetService<T>();

        T TryGetService<T>();

        object TryGetService(Type serviceType);

        void AddService(Type serviceType, object service);


        bool Contains(Type type);
    }
}
