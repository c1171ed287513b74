namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// 表示脚本已经编译，提供执行的方法
    /// </summary>
    public interface ICompiledScript
    {
        /// <summary>
        /// 获取脚本引擎
        /// </summary>
        IScriptEngine Engine { get; }

        /// <summary>
        /// 获取原始脚本串
        /// </summary>
        string ScriptString { get; }

        /// <summary>
        /// 获取编译后的对象
        /// </summary>
        object CompiledResult { get; }

        /// <summary>
        /// 运行编译后的脚本实例
        /// </summary>
        /// <param name="context"><see cref="ICompiledScript"/>中所使用的参数集合</param>
        /// <returns>脚本执行结果</returns>
        object Run(IScriptContext context);

        /// <summary>
        /// 运行编译后的脚本实例
        /// </summary>
        /// <param name="context"><see cref="ICompiledScript"/>中所使用的参数集合</param>
        /// <param name="unwrap">用于标记结果是否需要转化</param>
        /// <returns>脚本执行结果</returns>
        object Run(IScriptContext context, bool unwrap);
    }
}
