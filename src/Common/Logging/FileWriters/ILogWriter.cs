using VALRELIO.Runtime.Common.Logging.Model;

namespace VALRELIO.Runtime.Common.Logging.FileWriters
{
    /// <summary>
    /// 日志文件写入实体
    /// </summary>
    public interface ILogWriter
    {
        /// <summary>
        /// 日志写入文件的方法
        /// </summary>
        /// <param name="log">日志对象<see cref="BaseLogRecord"/></param>
        void WriteFile(BaseLogRecord log);
    }
}
