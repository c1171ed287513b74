// Stand-in for the old Jint interpreter's value types, which no registry serves; each wraps a
// value of NuGet's Jint 4.
using System;
using System.Collections.Generic;
using System.Reflection;
using Jint.Expressions;
using Jint.Marshal;

namespace Jint.Native
{
    /// <summary>
    /// 脚本中的值
    /// </summary>
    public class JsInstance
    {
        internal JsInstance(JsValue value)
        {
            Value = value;
        }

        internal JsValue Value { get; }
    }

    /// <summary>
    /// 脚本中的对象，也是 CLR 对象在脚本中的形式
    /// </summary>
    public class JsDictionaryObject : JsInstance
    {
        internal JsDictionaryObject(JsValue value)
            : base(value)
        {
        }
    }

    /// <summary>
    /// 以脚本语句为函数体的脚本函数
    /// </summary>
    public class JsFunction : JsDictionaryObject
    {
        public JsFunction(JsGlobal global, Statement statement)
            : base(null)
        {
            Statement = statement;
            Arguments = new List<string>();
        }

        internal Statement Statement { get; }

        /// <summary>
        /// 形式参数名称
        /// </summary>
        public List<string> Arguments { get; set; }
    }

    /// <summary>
    /// 引擎的全局作用域
    /// </summary>
    public class JsGlobal
    {
        /// <summary>
        /// 设置后，脚本中的 CLR 对象先经由它解析扩展属性和方法
        /// </summary>
        public INativeTypeExtendedResolver NativeTypeExtendedResolver { get; set; }
    }

    /// <summary>
    /// 为 CLR 类型解析扩展属性和方法
    /// </summary>
    public interface INativeTypeExtendedResolver
    {
        IList<NativeDescriptor> ResolveProperty(JsDictionaryObject owner, Marshaller marshaller, Type type);

        IDictionary<string, IList<MethodInfo>> ResolveMethod(JsDictionaryObject owner, Marshaller marshaller, Type type);
    }
}
