namespace VALRELIO.Runtime.Validation
{
    /// <summary>
    /// 从所有者读取被校验值的访问器，由调用方实现
    /// </summary>
    public abstract class ValueAccess
    {
        /// <summary>
        /// 从<paramref name="source"/>读取值
        /// </summary>
        /// <param name="source">值的所有者</param>
        /// <param name="value">读到的值</param>
        /// <param name="valueAccessFailureMessage">读取失败时的提示信息</param>
        /// <returns>是否读取成功</returns>
        public abstract bool GetValue(object source, out object value, out string valueAccessFailureMessage);

        /// <summary>
        /// 校验结果的键
        /// </summary>
        public abstract string Key { get; }
    }
}
