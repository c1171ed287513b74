/*
 * Describes a named, typed property accessor that gets and sets the value on a given target.
 */
using System;

namespace VALRELIO.Runtime.Scripts.Extended
{
    public interface IExtendedAccessor
    {
        string PropertyName { get; }

        Type PropertyType { get; set; }

        object Get(object target);

        void Set(object target,object value);

        Type DeclaringType { get; set; }
    }
}
