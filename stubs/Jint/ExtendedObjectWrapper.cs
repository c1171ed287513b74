// Part of the stand-in for the old Jint interpreter: a CLR object in a script whose extended
// properties and methods come from an INativeTypeExtendedResolver, built on NuGet's Jint 4.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jint.Marshal;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime.Interop;

namespace Jint
{
    /// <summary>
    /// 先按解析器给出的扩展属性和方法应答，其余交给普通的 CLR 成员
    /// </summary>
    internal class ExtendedObjectWrapper : ObjectInstance, IObjectWrapper
    {
        private readonly ObjectInstance _plain;
        private readonly Dictionary<string, NativeDescriptor> _properties;
        private readonly IDictionary<string, IList<MethodInfo>> _methods;

        public ExtendedObjectWrapper(Engine engine, ObjectInstance plain, object target, INativeTypeExtendedResolver resolver, Marshaller marshaller)
            : base(engine)
        {
            _plain = plain;
            Target = target;
            var owner = new JsDictionaryObject(this);
            _properties = (resolver.ResolveProperty(owner, marshaller, target.GetType()) ?? new List<NativeDescriptor>())
                .ToDictionary(d => d.Name);
            _methods = resolver.ResolveMethod(owner, marshaller, target.GetType()) ?? new Dictionary<string, IList<MethodInfo>>();
        }

        public object Target { get; }

        public override object ToObject()
        {
            return Target;
        }

        public override JsValue Get(JsValue property, JsValue receiver)
        {
            var name = property.ToString();
            NativeDescriptor descriptor;
            if (_properties.TryGetValue(name, out descriptor))
            {
                return descriptor.Getter(descriptor.Owner).Value;
            }
            IList<MethodInfo> methods;
            if (_methods.TryGetValue(name, out methods))
            {
                return new ClrFunction(Engine, name, (thisObject, arguments) => Invoke(methods, arguments));
            }
            return _plain.Get(property, _plain);
        }

        public override bool Set(JsValue property, JsValue value, JsValue receiver)
        {
            NativeDescriptor descriptor;
            if (_properties.TryGetValue(property.ToString(), out descriptor))
            {
                descriptor.Setter(descriptor.Owner, JintEngine.Wrap(value));
                return true;
            }
            return _plain.Set(property, value, _plain);
        }

        /// <summary>
        /// 按参数个数选择方法：实例方法在对象上调用，静态方法以对象为第一个参数
        /// </summary>
        private JsValue Invoke(IList<MethodInfo> methods, JsValue[] arguments)
        {
            var values = arguments.Select(JintEngine.Unwrap).ToList();
            var method = methods.FirstOrDefault(m => m.GetParameters().Length == values.Count + (m.IsStatic ? 1 : 0));
            if (method == null)
            {
                throw new ArgumentException("No method takes " + values.Count + " arguments");
            }
            if (method.IsStatic)
            {
                values.Insert(0, Target);
            }
            var parameters = method.GetParameters();
            var converted = values.Select((v, i) => v == null || parameters[i].ParameterType.IsInstanceOfType(v) ? v : Convert.ChangeType(v, parameters[i].ParameterType)).ToArray();
            return JsValue.FromObject(Engine, method.Invoke(method.IsStatic ? null : Target, converted));
        }
    }
}
