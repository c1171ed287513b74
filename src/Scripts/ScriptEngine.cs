using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// 脚本引擎，将GENERAL中使用的脚本引擎抽象出来
    /// </summary>
    /// <remarks>
    /// <para>
    /// 此接口是对脚本引擎的抽象，包括脚本引擎的注册，编译，执行等等，本框架支持多个脚本引擎。
    /// 系统初始化时通过读取配置文件，注册默认脚本引擎。具体的应用也可以根据需要获取任意脚本引擎并注册。
    /// </para>
    /// <para>
    /// 不同的脚本引擎参数域不一样，如果应用程序设置全局变量的名称有差异，可能会导致脚本执行出错。
    /// 注册函数的处理也类似，因此不同的脚本引擎之间变量及函数是有差异的。
    /// 
    /// 对于需要全局的变量、函数的情况，在生成引擎实例时，可以使用<seealso cref="SetParameter(string,object)"/>方法设置全局的变量，能影响每个生成的引擎实例。
    /// 
    /// <see cref="SetFunction(string,string,System.Collections.Generic.IList{string})"/>或<seealso cref="SetFunction(string,System.Delegate)"/>方法可设置全局的函数。
    /// 
    /// </para>
    /// <para>
    /// 现在支持的脚本引擎有Jint引擎
    /// </para>
    /// </remarks>
    public abstract class ScriptEngine : IScriptEngine
    {
        /// <summary>
        /// Shared by all engine instances; used by the static GetFunctionDelegate as well as
        /// instance members.
        /// </summary>
        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger<ScriptEngine>();

        /// <summary>
        /// Engine-wide variables copied into every interpreter this engine creates; a per-call
        /// context may supply a value under the same name.
        /// </summary>
        private IDictionary<string, object> _parameters;

        /// <summary>
        /// Engine-wide functions keyed by name; a later registration under the same name replaces
        /// the earlier one when overriding is allowed.
        /// </summary>
        private IDictionary<string, ScriptFunction> _functions;

        #region 需要子类实现的方法

        /// <summary>
        /// 获取一个值，该值标识脚本引擎是否支持JS函数。不同的脚本引擎可能支持的js版本不同
        /// </summary>
        protected abstract bool IsSupportJsFunction { get; }
        /// <summary>
        /// 判断所给的脚本是否有错，如果脚本有错误则返回错误信息，错误信息由子类返回。
        /// </summary>
        /// <param name="scripts">脚本</param>
        /// <param name="errors">返回的错误信息</param>
        /// <returns>脚本是否有错误</returns>
        public abstract bool HasErrors(string scripts, out string errors);
        /// <summary>
        /// 编译脚本
        /// </summary>
        /// <param name="script">脚本</param>
        /// <param name="debug">指示是否为调试模式</param>
        /// <returns>编译后的脚本</returns>
        public abstract ICompiledScript Compile(string script, bool debug);
        /// <summary>
        /// 执行已经编译的脚本
        /// </summary>
        /// <param name="context">脚本执行环境</param>
        /// <param name="script">已经编译的脚本</param>
        /// <param name="unwrap">指示是否将执行结果转换为 CLR 对象。如果 <paramref name="unwrap"/> 参数值为 <value>true</value> ，则执行返回的 CLR 值直接返回，否则返回的是 Jint 解释器能识别和解释的值。通常，您应该将此参数设置为 <value>true</value> 。</param>
        /// <returns>执行脚本返回的结果</returns>
        protected internal abstract object Run(IScriptContext context, ICompiledScript script, bool unwrap);

        /// <summary>
        /// 执行未编译的脚本
        /// </summary>
        /// <param name="context">脚本执行环境</param>
        /// <param name="script">脚本</param>
        /// <param name="unwrap">指示是否将执行结果转换为 CLR 对象。如果 <paramref name="unwrap"/> 参数值为 <value>true</value> ，则执行返回的 CLR 值直接返回，否则返回的是 Jint 解释器能识别和解释的值。通常，您应该将此参数设置为 <value>true</value> 。</param>
        /// <returns>执行脚本返回的结果</returns>
        public abstract object Run(IScriptContext context, string script, bool unwrap);

        #endregion

        /// <summary>
        /// 创建实例
        /// </summary>
        public ScriptEngine()
        {
            // Both maps start empty, so VisitParameters and VisitFunctions never see null.
            _parameters = new Dictionary<string, object>();
            _functions = new Dictionary<string, ScriptFunction>();
        }

        #region 公共委托方法

        /// <summary>
        /// 执行参数值的回调方法
        /// </summary>
        /// <param name="callback">回调方法</param>
        protected void VisitParameters(Action<string, object> callback)
        {
            // Iterates the live dictionary; a callback that adds or removes parameters makes the
            // enumerator throw.
            foreach (var item in _parameters)
            {
                callback(item.Key, item.Value);
            }
        }
        /// <summary>
        /// 执行函数的回调方法
        /// </summary>
        /// <param name="callback">回调方法</param>
        protected void VisitFunctions(Action<string, ScriptFunction> callback)
        {
            foreach (var item in _functions)
            {
                callback(item.Key, item.Value);
            }
        }

        /// <summary>
        /// 设置参数值
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <param name="value">参数值</param>
        /// <returns>返回当前实例</returns>
        public IScriptEngine SetParameter(string name, object value)
        {
            // The manager's prepare hook, when set, transforms every value before it is stored, so
            // the stored value may differ from the one passed in.
            var valueFunc = ScriptEngineManager.Manager.ParameterPrepareMethod;
            if (valueFunc != null)
            {
                value = valueFunc(value);
            }
            // Indexer assignment: a duplicate name overwrites rather than throws.
            _parameters[name] = value;
            // Every change invalidates cached interpreters so the next run rebuilds them with the
            // new value.
            EngineChanged();
            return this;
        }

        /// <summary>
        /// 设置参数值
        /// </summary>
        /// <param name="map">字典，以参数名称为关键字，值为参数值</param>
        /// <returns>返回当前实例</returns>
        public IScriptEngine SetParameters(IDictionary<string, object> map)
        {
            // A null or empty map is a no-op and does not trigger EngineChanged.
            if (map == null || map.Count == 0)
                return this;

            foreach (var entry in map)
            {
                // Each entry goes through SetParameter, so the prepare hook runs and the cache is
                // dropped once per entry.
                SetParameter(entry.Key, entry.Value);
            }
            return this;
        }

        /// <summary>
        /// 设置函数
        /// </summary>
        /// <param name="name">函数名称</param>
        /// <param name="function">函数正文</param>
        /// <param name="parameters">函数参数列表</param>
        /// <returns>返回当前实例</returns>
        public IScriptEngine SetFunction(string name, string function, IList<string> parameters)
        {
            // Checked before wrapping so an engine without JS function support fails fast with an
            // error code instead of at run time.
            if (!IsSupportJsFunction)
            {
                logger.WriteTraceLog(LogLevel.Error, "不支持注册JS函数");
                throw new VALRELIOScriptException(ScriptErrorCode.NO_SUPPORT_REGISTER_JS_FUNCTION);
            }
            // Passing true lets a re-registration replace an existing function of the same name.
            SetFunction(name, new ScriptFunction(function, parameters), true);
            return this;
        }
        /// <summary>
        /// 设置函数
        /// </summary>
        /// <param name="name">函数名称</param>
        /// <param name="function">函数正文</param>
        /// <returns>返回当前实例</returns>
        public IScriptEngine SetFunction(string name, Delegate function)
        {
            SetFunction(name, new ScriptFunction(function), true);
            return this;
        }
        /// <summary>
        /// 设置函数
        /// </summary>
        /// <param name="name">函数名称</param>
        /// <param name="typeName">函数所属类型名称</param>
        /// <param name="methodName">函数成员名称</param>
        /// <param name="isStatic">指示是否静态方法</param>
        /// <returns>返回当前实例</returns>
        public IScriptEngine SetFunction(string name, string typeName, string methodName, bool isStatic)
        {
            // A null delegate means lookup failed and was already logged; the call then leaves the
            // engine unchanged.
            Delegate d = GetFunctionDelegate(name, typeName, methodName, isStatic);
            if (d != null)
            {
                return SetFunction(name, d);
            }
            return this;
        }

        /// <summary>
        /// 获取函数的Delegate
        /// </summary>
        /// <param name="name">函数名称</param>
        /// <param name="typeName">函数所属类型名称</param>
        /// <param name="methodName">函数成员名称</param>
        /// <param name="isStatic">指示是否静态方法</param>
        /// <returns>函数对应的Delegate，如果没有找到对应的Delegate则返回null</returns>
        public static Delegate GetFunctionDelegate(string name, string typeName, string methodName, bool isStatic)
        {
            // Blank names are rejected with an Info log and null, not an exception, so bad
            // configuration entries are skipped.
            if (string.IsNullOrWhiteSpace(name))
            {
                logger.WriteTraceLog(LogLevel.Info, "注册为脚本函数的函数名称不能为null或仅包含空白字符的字符串");
                return null;
            }

            // Type.GetType needs an assembly-qualified name unless the type lives in the calling
            // assembly or mscorlib; otherwise it returns null.
            Type t = Type.GetType(typeName);
            if (t == null)
            {
                logger.WriteTraceLog(LogLevel.Error, String.Format("未找到待注册的CLR函数所属的类型：{0}", typeName));
                return null;
            }
            // GetMethod by name alone throws AmbiguousMatchException when the method is
            // overloaded, and only finds public members.
            MethodInfo mi = t.GetMethod(methodName);
            if (mi == null)
            {
                logger.WriteTraceLog(LogLevel.Error, String.Format("类型【{0}】中未找到待注册的CLR函数的定义：{1}", typeName, methodName));
                return null;
            }
            Type delegateType = GetDelegateType(mi);
            Delegate callDelegate = null;
            object objTarget = null;
            // For instance methods the type needs a public parameterless constructor; if creation
            // fails it is logged and null is returned, so no delegate is bound to a null target.
            if (!isStatic)
            {
                try
                {
                    objTarget = Activator.CreateInstance(t);
                }
                catch (Exception e)
                {
                    logger.WriteExceptionLog(e, m => m("未能创建类型为【{0}】的实例，失败原因为:{1}", typeName, e.Message));
                    return null;
                }
            }
            // Any binding failure is logged and yields null rather than propagating.
            try
            {
                callDelegate = Delegate.CreateDelegate(delegateType, objTarget, mi);
            }
            catch (Exception e)
            {
                logger.WriteExceptionLog(e, m => m("示能创建【{0}】类型下{1}方法的委托失败，失败原因是: {2}", typeName, methodName, e.Message));
            }
            return callDelegate;
        }
        /// <summary>
        /// 获取方法的委托类型
        /// </summary>
        /// <param name="mi">方法信息</param>
        /// <returns>方法的委托类型</returns>
        public static Type GetDelegateType(MethodInfo mi)
        {
            // Builds the delegate type from parameter types plus return type; e.g. (int, string)
            // -> bool gives [int, string, bool], i.e. Func<int,string,bool>.
            var pis = mi.GetParameters();
            Type[] ts = new Type[pis.Length + 1];
            for (int i = 0; i < pis.Length; i++)
            {
                ts[i] = pis[i].ParameterType;
            }
            // Both branches store the return type; Expression.GetDelegateType maps a trailing void
            // to an Action type.
            if (mi.ReturnType != typeof(void))
            {
                ts[ts.Length - 1] = mi.ReturnType;
            }
            else
            {
                ts[ts.Length - 1] = typeof(void);
            }
            return System.Linq.Expressions.Expression.GetDelegateType(ts);
        }

        /// <summary>
        /// Internal overload that decides duplicate handling: with overriden false an existing name
        /// throws ArgumentException.
        /// </summary>
        internal IScriptEngine SetFunction(string name, ScriptFunction function, bool overriden)
        {
            if (_functions.ContainsKey(name) && overriden == false)
            {
                throw new ArgumentException(String.Format("名称为[{0}]脚本函数已存在", name), "name");
            }
            _functions[name] = function;
            EngineChanged();
            return this;
        }
        #endregion

        #region 预备公共方法

        /// <summary>
        /// 编译脚本
        /// </summary>
        /// <param name="script">脚本</param>
        /// <returns>编译后的脚本</returns>
        public ICompiledScript Compile(string script)
        {
            // Non-debug compilation is the default.
            return Compile(script, false);
        }
        /// <summary>
        /// 将给定的脚本执行
        /// </summary>
        /// <param name="context">脚本执行期上下文</param>
        /// <param name="script">脚本正文</param>
        /// <returns>脚本执行的结果</returns>
        public object Run(IScriptContext context, string script)
        {
            try
            {
                // unwrap is always true here, so callers receive CLR values.
                return Run(context, script, true);
            }
            catch (Exception e)
            {
                logger.WriteTraceLog(LogLevel.Error, m => m("执行脚本出错:{0}", script));
                // Wraps any failure, including script errors, in a script exception carrying the
                // script text as the message parameter.
                throw new VALRELIOScriptException(e, ScriptErrorCode.EXECUTE_SCRIPT_ERROR, script);
            }
        }
        #endregion

        /// <summary>
        /// 当引擎发送改变时的操作
        /// </summary>
        protected virtual void EngineChanged()
        {
        }
    }
}
