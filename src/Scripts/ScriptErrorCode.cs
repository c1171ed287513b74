namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// 脚本错误编码
    /// </summary>
    public static class ScriptErrorCode
    {
        /// <summary>
        /// 执行脚本错误
        /// </summary>
        public const string EXECUTE_SCRIPT_ERROR = "000001$EXECUTE_SCRIPT_ERROR";

        /// <summary>
        /// 当前脚本引擎不支持js方法
        /// </summary>
        public const string NO_SUPPORT_REGISTER_JS_FUNCTION = "000002$NO_SUPPORT_REGISTER_JS_FUNCTION";
    }
}
