/*
 * Holds a script's source text, the engine that compiled it and the compiled result, and runs the
 * script by passing itself back to that engine. The three values are set once in the constructor
 * and are exposed only through the explicit ICompiledScript properties.
 */
using VALRELIO.Runtime.Common.Logging;
using System;

namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// 脚本编译后的结果接口
    /// </summary>
    internal class CompiledScript : ICompiledScript
    {
        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger<CompiledScript>();

        private ScriptEngine _engine;
        private string _scriptString;
        private object _compiledResult;

        IScriptEngine ICompiledScript.Engine
        {
            get { return _engine; }
        }

        object ICompiledScript.CompiledResult
        {
            get { return _compiledResult; }
        }

        string ICompiledScript.ScriptString
        {
            get { return _scriptString; }
        }

        internal CompiledScript(object compiledResult, string script, ScriptEngine engine)
        {
            _compiledResult = compiledResult;
            _scriptString = script;
            _engine = engine;
        }

        #region ICompiledScript Members

        /// <summary>
        /// 运行编译后的脚本
        /// </summary>
        /// <param name="context">执行脚本时的上下文</param>
        /// <returns>脚本执行结果</returns>
        public object Run(IScriptContext context)
        {
            return Run(context, true);
        }

        /// <summary>
        /// 运行编译后的脚本
        /// </summary>
        /// <param name="context">执行脚本时的上下文</param>
        /// <param name="unwrap">是否抛出异常，这个是尚未实现的功能</param>
        /// <returns>脚本执行结果</returns>
        public object Run(IScriptContext context, bool unwrap)
        {
            try
            {
                // The engine receives this object rather than the raw compiled result, so it reads
                // CompiledResult and ScriptString through the interface.
                return _engine.Run(context, this, unwrap);
            }
            catch (Exception ex)
            {
                // The log entry carries only the script text; the exception details travel inside
                // the thrown wrapper.
                logger.WriteTraceLog(LogLevel.Error, m => m("执行脚本出错:{0}", _scriptString));
                // Every engine failure, including a VALRELIOScriptException already thrown, is
                // wrapped again with this code and the script text.
                throw new VALRELIOScriptException(ex, ScriptErrorCode.EXECUTE_SCRIPT_ERROR, _scriptString);
            }
        }

        #endregion
    }
}
