using System;
using System.Collections.Generic;
using System.Threading;
using VALRELIO.Runtime.Common.Logging;
using Jint;
using Jint.Expressions;
using Jint.Native;

namespace VALRELIO.Runtime.Scripts.Engine
{
    /// <summary>
    /// Jint-based engine that keeps one interpreter per thread, rebuilt after any engine change.
    /// </summary>
    internal class JintScriptEngine : ScriptEngine
    {
        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger<JintScriptEngine>();

        public const bool SUPPORT_JS_FUNCTION = true;

        #region 本地引擎缓存

        /// <summary>
        /// Per-thread interpreter held weakly so an idle thread's interpreter can be collected;
        /// null means the cache must be rebuilt.
        /// </summary>
        private ThreadLocal<WeakReference> _jintEngineThreadLocal;

        #endregion

        /// <summary>
        /// 判断所给的脚本是否有错，如果脚本有错误则返回错误信息，错误信息由子类返回。
        /// </summary>
        /// <param name="scripts">脚本</param>
        /// <param name="errors">返回的错误信息</param>
        /// <returns>脚本是否有错误</returns>
        public override bool HasErrors(string scripts, out string errors)
        {
            try
            {
                errors = null;
                // Compile errors surface as exceptions and are caught below; a null program also
                // counts as an error, leaving errors null.
                Program program = JintEngine.Compile(scripts, false);
                return program == null;
            }
            catch (Exception e)
            {
                errors = e.Message;
                return true;
            }
        }

        /// <summary>
        /// 获取一个值，该值标识脚本引擎是否支持JS函数。不同的脚本引擎可能支持的js版本不同
        /// </summary>
        protected override bool IsSupportJsFunction
        {
            get { return SUPPORT_JS_FUNCTION; }
        }

        /// <summary>
        /// 编译脚本
        /// </summary>
        /// <param name="script">脚本</param>
        /// <param name="debug">指示是否为调试模式</param>
        /// <returns>编译后的脚本</returns>
        public override ICompiledScript Compile(string script, bool debug)
        {
            // Keeps the source text with the compiled program for logging in the compiled Run
            // overload.
            Program p = JintEngine.Compile(script, debug);
            return new CompiledScript(p, script, this);
        }
        /// <summary>
        /// 执行未编译的脚本
        /// </summary>
        /// <param name="context">脚本执行环境</param>
        /// <param name="script">脚本</param>
        /// <param name="unwrap">指示是否将执行结果转换为 CLR 对象。如果 <paramref name="unwrap"/> 参数值为 <value>true</value> ，则执行返回的 CLR 值直接返回，否则返回的是 Jint 解释器能识别和解释的值。通常，您应该将此参数设置为 <value>true</value> 。</param>
        /// <returns>执行脚本返回的结果</returns>
        public override object Run(IScriptContext context, string script, bool unwrap)
        {
            var t = logger.BeginWriteTraceLog(LogLevel.Trace, m => m("计算表达式-开始：[{0}]", script));

            // The thread's interpreter is reused, so parameters set from a context stay on it for
            // later calls on the same thread.
            object result = GetJintEngine(context).Run(script, unwrap);

            logger.EndWriteTraceLog(t, LogLevel.Trace, m => m("计算表达式-结束：[{0}]", script));

            return result;
        }
        /// <summary>
        /// 执行已经编译的脚本
        /// </summary>
        /// <param name="context">脚本执行环境</param>
        /// <param name="script">已经编译的脚本</param>
        /// <param name="unwrap">指示是否将执行结果转换为 CLR 对象。如果 <paramref name="unwrap"/> 参数值为 <value>true</value> ，则执行返回的 CLR 值直接返回，否则返回的是 Jint 解释器能识别和解释的值。通常，您应该将此参数设置为 <value>true</value> 。</param>
        /// <returns>执行脚本返回的结果</returns>
        protected internal override object Run(IScriptContext context, ICompiledScript script, bool unwrap)
        {
            var t = logger.BeginWriteTraceLog(LogLevel.Trace, m => m("计算表达式-开始：[{0}]", script.ScriptString));
            // A compiled result that is not a Jint Program becomes null here.
            Program program = script.CompiledResult as Program;
            var engine = GetJintEngine(context);
            object result = engine.Run(program, unwrap);

            logger.EndWriteTraceLog(t, LogLevel.Trace, m => m("计算表达式-结束：[{0}]", script.ScriptString));

            return result;
        }

        /// <summary>
        /// 注册脚本函数
        /// </summary>
        /// <param name="jintEngine">Jint引擎</param>
        /// <param name="name">函数名称</param>
        /// <param name="func">函数包</param>
        private static void RegisterFunction(JintEngine jintEngine, string name, ScriptFunction func)
        {
            // A wrapper holds either a JS body or a CLR delegate; a null JS body selects the
            // delegate path.
            if (func.JsFunction == null)
            {
                //如果是注册的CLR Delegate，使用Jint注册函数
                jintEngine.SetFunction(name, func.ClrFunction);
            }
            else
            {
                //直接注册js函数时JintEngine采用了缓存方式，因此需要进行修改以避免影响Jint引擎的原有的缓存方式
                Statement function = JintEngine.Compile(func.JsFunction, false);
                // The function is bound to this interpreter's global scope, so it is compiled per
                // interpreter instead of being shared.
                JsFunction jsFunction = new JsFunction(jintEngine.Global, function);
                // Copies the formal parameter list; a null Parameters list throws here.
                jsFunction.Arguments = new List<string>(func.Parameters);
                jintEngine.SetFunction(name, jsFunction);
            }
        }

        #region 重载基类方法

        /// <summary>
        /// 当引擎发送改变时的操作
        /// </summary>
        protected override void EngineChanged()
        {
            // Swapped to null before disposal so new calls rebuild the cache instead of using a
            // disposed ThreadLocal; the lock keeps a call that is using it from seeing either.
            lock (this)
            {
                ThreadLocal<WeakReference> t = _jintEngineThreadLocal;
                _jintEngineThreadLocal = null;
                if (t != null)
                {
                    t.Dispose();
                }
            }
        }
        #endregion

        /// <summary>
        /// 以上下文信息创建Jint脚本执行引擎
        /// </summary>
        /// <param name="context">脚本执行环境</param>
        /// <returns>创建的Jint脚本执行引擎</returns>
        private JintEngine GetJintEngine(IScriptContext context)
        {
            JintEngine engine = GetJintEngineThreadLocal();

            if (context != null)
            {
                // Context values are written onto the reused interpreter and override engine
                // parameters of the same name.
                context.VisitParameters((name, value) => engine.SetParameter(name, value));
            }

            // Security and CLR access are reset on every call because the interpreter is shared
            // between calls on a thread; a null context means security off and CLR allowed.
            if (context != null && context.SecurityChecked)
            {
                engine.EnableSecurity();
            }
            else
            {
                engine.DisableSecurity();
            }
            engine.AllowClr = (context == null || context.AllowClr);
            return engine;
        }

        private JintEngine GetJintEngineThreadLocal()
        {
            // The ThreadLocal is built, read and replaced under a lock on this instance, so only
            // one is built after each change and EngineChanged cannot drop it mid-call.
            lock (this)
            {
                if (_jintEngineThreadLocal == null)
                {
                    Init();
                }
                // The ThreadLocal factory supplies a fresh interpreter on a thread's first access.
                var wr = _jintEngineThreadLocal.Value;
                // IsAlive and Target are both checked because collection can happen between the two
                // reads.
                if (wr != null && wr.IsAlive)
                {
                    var j = wr.Target;
                    if (j != null)
                    {
                        return (JintEngine)j;
                    }
                }

                // The previous interpreter was collected, so a new one is built and cached weakly
                // again.
                JintEngine newEngine = CreateRawJintEngine();

                _jintEngineThreadLocal.Value = new WeakReference(newEngine);

                return newEngine;
            }
        }

        private void Init()
        {
            _jintEngineThreadLocal = new ThreadLocal<WeakReference>(() => new WeakReference(CreateRawJintEngine()));
        }

        /// <summary>
        /// Builds an interpreter and loads the engine's current parameters and functions into it.
        /// </summary>
        private JintEngine CreateRawJintEngine()
        {
            JintEngine jintEngine = new JintEngine();
            // The extended resolver is attached only when the manager has one configured.
            if (ScriptEngineManager.Manager.Resolver != null)
            {
                jintEngine.Global.NativeTypeExtendedResolver = new JintNativeTypeExtendedResolver();
            }
            VisitParameters((name, value) => jintEngine.SetParameter(name, value));
            VisitFunctions((name, function) => RegisterFunction(jintEngine, name, function));

            return jintEngine;
        }
    }
}
