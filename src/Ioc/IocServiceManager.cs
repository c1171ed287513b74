/*
 * Keeps one process-wide service provider, created by the static constructor, that maps each
 * service type to one registered object in a Hashtable; lookups log a warning and return null
 * instead of throwing when nothing is registered.
 */
using System;
using System.Collections;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Ioc
{
    /// <summary>
    /// Ioc服务管理器
    /// </summary>
    public static class IocServiceManager
    {
        private static IServiceProvider2 _provider;
        public static IServiceProvider2 Provider
        {
            get { return IocServiceManager._provider; }
        }

        static IocServiceManager()
        {
            IocServiceManager._provider = new DefaultServiceProvider2();
        }        

        private class DefaultServiceProvider2 : IServiceProvider2
        {
            private Hashtable _tables;
            private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger<DefaultServiceProvider2>();

            public DefaultServiceProvider2()
            {
                this._tables = new Hashtable();
            }

            public T GetService<T>()
            {
                // For a value type T with nothing registered, unboxing the null result throws
                // NullReferenceException.
                return (T)this.GetService(typeof(T));
            }

            public object GetService(Type serviceType)
            {
                // Same as TryGetService: a missing service gives null, not an exception.
                return TryGetService(serviceType);
            }

            public T TryGetService<T>()
            {
                return (T)TryGetService(typeof(T));
            }

            public object TryGetService(Type serviceType)
            {
                // Keys are exact Type objects, so a service registered under an interface is not
                // found by its concrete type, and the reverse.
                object service = this._tables[serviceType];
                if (service == null)
                {
                    logger.WriteTraceLog(LogLevel.Warn, m => m("未找到类型【{0}】关联的服务", serviceType.FullName));
                }

                return service;
            }

            public void AddService(Type serviceType, object service)
            {
                lock (this)
                {
                    // Hashtable.Add throws ArgumentException for a type already registered; a null
                    // service can be added but then reads as missing while Contains reports true.
                    this._tables.Add(serviceType, service);
                }
            }

            public bool Contains(Type type)
            {
                return this._tables.Contains(type);
            }
        }
    }
}
