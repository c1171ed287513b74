namespace VALRELIO.Runtime.Common.Logging.Filters
{
    /// <summary>
    /// 过滤器工厂
    /// </summary>
    public abstract class AbstractVALRELIOFilterFactory
    {
        /// <summary>
        /// 创建GTP过滤器
        /// </summary>
        /// <param name="condition">过滤器条件</param>
        /// <returns>过滤器</returns>
        public abstract IGTPFilter CreateVALRELIOFilter(string condition);
    }
}
