/*
 * Internal kind of a trace record: plain, begin or end.
 */
namespace VALRELIO.Runtime.Common.Logging.Model
{
    /// <summary>
    /// 操作类型：开始、结束
    /// </summary>
    internal enum TraceType
    {
        Default,
        Begin,
        End
    }
}
