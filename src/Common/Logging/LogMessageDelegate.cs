namespace VALRELIO.Runtime.Common.Logging
{
    /// <summary>
    /// 日志消息内容的委托
    /// </summary>
    public delegate string LogMessageDelegate();
}
