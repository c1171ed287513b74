namespace VALRELIO.Runtime.Common.Logging.Filters
{
    /// <summary>
    /// 可过滤的GTP日志
    /// </summary>
    public interface IFilterableVALRELIOLog
    {
    }
}
