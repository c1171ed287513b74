
namespace VALRELIO.Runtime.Common.Logging.Filters
{
    /// <summary>
    /// GTP日志记录的过滤器，返回true，表示记录，否则不记录
    /// </summary>
    public interface IGTPFilter
    {
        /// <summary>
        /// 过滤日志是否可记录
        /// </summary>
        /// <returns>true:需要记录,false:不需要记录</returns>
        bool EnableLog(FilterContext context);
    }
}
