// Stand-in for the old Jint interpreter's engine (JintEngine and Marshaller), which no registry
// serves. It keeps the members that src/Scripts calls and hands the work to NuGet's Jint 4.
using System;
using System.Linq;
using Jint.Expressions;
using Jint.Native;
using Jint.Runtime.Interop;

namespace Jint
{
    /// <summary>
    /// 脚本解释器：全局作用域在多次执行之间保持
    /// </summary>
    public class JintEngine
    {
        private static readonly string[] ClrGlobals = { "System", "importNamespace" };

        private readonly Engine _engine;
        private readonly Marshaller _marshaller;
        private readonly JsValue[] _clrValues;
        private bool _allowClr;
        private bool _security;

        public JintEngine()
        {
            Global = new JsGlobal();
            _engine = new Engine(options => options.AllowClr().SetWrapObjectHandler(WrapObject));
            _marshaller = new Marshaller(_engine);
            // The CLR namespaces are global values of the interpreter; they are put back or taken
            // away as AllowClr and security say.
            _clrValues = ClrGlobals.Select(name => _engine.GetValue(name)).ToArray();
            ApplyClrAccess();
        }

        public JsGlobal Global { get; }

        /// <summary>
        /// 是否允许脚本按名称访问 CLR 命名空间和类型
        /// </summary>
        public bool AllowClr
        {
            get { return _allowClr; }
            set
            {
                _allowClr = value;
                ApplyClrAccess();
            }
        }

        /// <summary>
        /// 启用安全：此时脚本访问不到任何 CLR 命名空间
        /// </summary>
        public void EnableSecurity()
        {
            _security = true;
            ApplyClrAccess();
        }

        public void DisableSecurity()
        {
            _security = false;
            ApplyClrAccess();
        }

        private void ApplyClrAccess()
        {
            for (int i = 0; i < ClrGlobals.Length; i++)
            {
                if (_allowClr && !_security)
                {
                    _engine.SetValue(ClrGlobals[i], _clrValues[i]);
                }
                else
                {
                    _engine.Global.RemoveOwnProperty(ClrGlobals[i]);
                }
            }
        }

        /// <summary>
        /// 解析脚本；语法错误以解析器的消息抛出。脚本顶层允许 return。
        /// </summary>
        public static Program Compile(string source, bool debugInformation)
        {
            var options = new ScriptPreparationOptions
            {
                ParsingOptions = new ScriptParsingOptions { AllowReturnOutsideFunction = true }
            };
            return new Program(source, Engine.PrepareScript(source, options: options));
        }

        public object Run(string script, bool unwrap)
        {
            return Run(Compile(script, false), unwrap);
        }

        /// <summary>
        /// 执行脚本，结果为顶层 return 的值，否则为最后一条语句的值
        /// </summary>
        public object Run(Program program, bool unwrap)
        {
            var prepared = program.Prepared;
            JsValue result = _engine.Evaluate(in prepared);
            return unwrap ? Unwrap(result) : Wrap(result);
        }

        public void SetParameter(string name, object value)
        {
            var instance = value as JsInstance;
            _engine.SetValue(name, instance != null ? instance.Value : JsValue.FromObject(_engine, value));
        }

        public void SetFunction(string name, Delegate function)
        {
            _engine.SetValue(name, function);
        }

        public void SetFunction(string name, JsFunction function)
        {
            _engine.Execute("function " + name + "(" + string.Join(",", function.Arguments) + ") {\n" + function.Statement.Source + "\n}");
        }

        internal static object Unwrap(JsValue value)
        {
            if (value.IsNull() || value.IsUndefined())
            {
                return null;
            }
            if (value.IsNumber())
            {
                return value.AsNumber();
            }
            var wrapper = value as IObjectWrapper;
            return wrapper != null ? wrapper.Target : value.ToObject();
        }

        internal static JsInstance Wrap(JsValue value)
        {
            return value.IsObject() ? new JsDictionaryObject(value) : new JsInstance(value);
        }

        private Native.Object.ObjectInstance WrapObject(Engine engine, object target, Type type)
        {
            var plain = ObjectWrapper.Create(engine, target, type);
            var resolver = Global.NativeTypeExtendedResolver;
            return resolver == null ? plain : new ExtendedObjectWrapper(engine, plain, target, resolver, _marshaller);
        }
    }

    /// <summary>
    /// 在脚本值与 CLR 值之间转换
    /// </summary>
    public class Marshaller
    {
        private readonly Engine _engine;

        internal Marshaller(Engine engine)
        {
            _engine = engine;
        }

        /// <summary>
        /// 脚本对象所代表的 CLR 对象，或转换为 T 的脚本值
        /// </summary>
        public T MarshalJsValue<T>(JsInstance value)
        {
            object clr = value == null ? null : JintEngine.Unwrap(value.Value);
            if (clr == null || clr is T)
            {
                return (T)clr;
            }
            return (T)Convert.ChangeType(clr, typeof(T));
        }

        public JsInstance MarshalClrValue<T>(T value)
        {
            return JintEngine.Wrap(JsValue.FromObject(_engine, value));
        }
    }
}
