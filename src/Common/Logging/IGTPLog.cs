/*
 * Declares the logging contract used across the runtime. Callers can ask whether trace or system
 * logs are enabled for a level, then write exception, system or trace entries as plain text or
 * through a callback that receives a FormatMessageHandler. BeginWriteTraceLog returns a long id,
 * and EndWriteTraceLog takes that id back as beginLogId to close the matching entry.
 */
using System;
namespace VALRELIO.Runtime.Common.Logging
{
    /// <summary>
    /// GTP中定义的日志标准接口
    /// </summary>
    public interface IGTPLog
    {
        string ModuleName { get; }

        bool EnableWriteTraceLog(LogLevel logLevel);
        bool EnableWriteSystemLog(LogLevel logLevel);

        void WriteExceptionLog(Exception exception, string message);

        void WriteExceptionLog(Exception exception, Action<FormatMessageHandler> callback);

        void WriteExceptionLog(Exception exception);


        void WriteSystemLog(LogLevel logLevel, string message);

        void WriteSystemLog(LogLevel logLevel, Action<FormatMessageHandler> callback);

        void WriteTraceLog(LogLevel logLevel, string message);

        void WriteTraceLog(LogLevel logLevel, Action<FormatMessageHandler> callback);

        long BeginWriteTraceLog(LogLevel logLevel, string message);

        long BeginWriteTraceLog(LogLevel logLevel, Action<FormatMessageHandler> callback);

        void EndWriteTraceLog(long beginLogId, LogLevel logLevel, Action<FormatMessageHandler> callback);

        void EndWriteTraceLog(long beginLogId, LogLevel logLevel, string message);
    }
}
