/*
 * Holds one process-wide factory and uses it to give each script context initialized here an
 * expression context under the parameter name "$C". SetContextFactory should run before contexts
 * are created, or "$C" is bound to null.
 */
namespace VALRELIO.Runtime.Scripts.Expression
{
    /// <summary>
    /// 脚本表达式上下文管理器
    /// </summary>
    public static class ScriptExpressionContextManager
    {
        /// <summary>
        /// 脚本表达式上下文工厂
        /// </summary>
        private static IScriptExpressionContextFactory _contextFactory;

        /// <summary>
        /// 设置脚本表达式上下文
        /// </summary>
        /// <param name="factory">脚本表达式上下文工厂</param>
        public static void SetContextFactory(IScriptExpressionContextFactory factory)
        {
            _contextFactory = factory;
        }

        /// <summary>
        /// 创建脚本上下文
        /// </summary>
        /// <returns>创建的脚本本上下文对象</returns>
        public static IScriptContext CreateScriptContext()
        {
            IScriptContext ctx = ScriptEngineManager.Manager.CreateContext();
            InitializeScriptContext(ctx);
            return ctx;
        }

        /// <summary>
        /// 初始化脚本上下文
        /// </summary>
        /// <param name="ctx">获得的脚本上下文对象</param>
        public static void InitializeScriptContext(IScriptContext ctx)
        {
            // With no factory the parameter is still set, to null, so "$C" exists in every context
            // that passes through this method.
            var expressionContext = _contextFactory != null ?
                _contextFactory.CreateExpressionContext() :
                null;

            ctx.SetParameter(
                "$C",
                expressionContext);
        }
    }
}
