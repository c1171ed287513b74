// Stand-in for the old Jint interpreter's native property descriptors, which no registry serves.
using Jint.Native;

namespace Jint.Marshal
{
    /// <summary>
    /// 读取属性值的委托
    /// </summary>
    public delegate JsInstance JsGetter(JsDictionaryObject owner);

    /// <summary>
    /// 设置属性值的委托
    /// </summary>
    public delegate void JsSetter(JsDictionaryObject owner, JsInstance value);

    /// <summary>
    /// 由取值和设值委托实现的属性
    /// </summary>
    public class NativeDescriptor
    {
        public NativeDescriptor(JsDictionaryObject owner, string name, JsGetter get, JsSetter set)
        {
            Owner = owner;
            Name = name;
            Getter = get;
            Setter = set;
        }

        internal JsDictionaryObject Owner { get; }

        internal string Name { get; }

        internal JsGetter Getter { get; }

        internal JsSetter Setter { get; }
    }
}
