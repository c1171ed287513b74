using System.Xml.Serialization;

namespace VALRELIO.Runtime.Common.Logging
{
    /// <summary>
    /// 日志级别
    /// </summary>
    [XmlType("level")]
    public enum LogLevel : int
    {
        /// <summary>
        /// 记录所有日志
        /// </summary>
        [XmlEnum("all")]
        All = 0,  //输出当前日志以及之后的全部日志
        /// <summary>
        /// 追踪日志
        /// </summary>
        [XmlEnum("trace")]
        Trace,    //输出追踪级别的日志以及更高级别的日志
        /// <summary>
        /// 调试日志
        /// </summary>
        [XmlEnum("debug")]
        Debug,//输出调试级别的日志以及更高级别的日志
        /// <summary>
        /// 消息日志
        /// </summary>
        [XmlEnum("info")]
        Info,//输出消息级别的日志以及更高级别的日志
        /// <summary>
        /// 警戒日志
        /// </summary>
        [XmlEnum("warn")]
        Warn,//输出警戒级别的日志以及更高级别的日志
        /// <summary>
        /// 错误日志
        /// </summary>
        [XmlEnum("error")]
        Error,//输出错误级别的日志以及高级别的日志
        /// <summary>
        /// 崩溃日志
        /// </summary>
        [XmlEnum("fatal")]
        Fatal,  //  输出崩溃级别的日志
        /// <summary>
        /// 关闭所有日志
        /// </summary>
        [XmlEnum("off")]
        Off
    }

    /// <summary>
    /// 格式化参数值委托
    /// </summary>
    public delegate string FormatMessageHandler(string format, params object[] args);
}
