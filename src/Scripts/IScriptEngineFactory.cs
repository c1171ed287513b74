namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// 脚本引擎工厂
    /// </summary>
    public interface IScriptEngineFactory
    {
        /// <summary>
        /// 创建脚本引擎实例
        /// </summary>
        /// <returns>脚本引擎实例</returns>
        IScriptEngine CreateEngine();

        /// <summary>
        /// Read-only, so callers can test JS function support on the factory before creating an
        /// engine.
        /// </summary>
        bool IsSupportJsFunction { get;}
    }
}
