/*
 * Resolves a type's extended property accessors and its methods, grouped by name because overloads
 * share a name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using VALRELIO.Runtime.Scripts.Extended;

namespace VALRELIO.Runtime.Scripts
{
    public interface IObjectExtendedResolver
    {
        IList<IExtendedAccessor> ResolveProperty(Type type);

        IDictionary<string, IList<MethodInfo>> ResolveMethod(Type type);
    }
}
