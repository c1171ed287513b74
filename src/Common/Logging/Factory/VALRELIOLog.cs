/*
 * Gives callers a logger tied to one module name that turns exception, system and trace calls into
 * log records and hands them to VALRELIOLogManager.PushLog. Each write first checks the category's
 * configured level and Enabled flag, then asks VALRELIOFilterManager with a FilterContext naming
 * the category and current module, and builds a record only if both pass. Module name, request ID
 * and user ID are read from the ambient DataContextManager contexts at write time, so one logger
 * reports different values per request. Trace writes pair a Begin record with an End record
 * through the group ID that BeginWriteTraceLog returns. Callback messages are wrapped so their
 * formatting runs only for records that pass the checks.
 */
using System;
using System.Net;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.Common.Logging.FileWriters;
using VALRELIO.Runtime.Common.Logging.Filters;
using VALRELIO.Runtime.Common.Logging.Helper;
using VALRELIO.Runtime.Common.Logging.Model;
using VALRELIO.Runtime.Config.Runtime;

namespace VALRELIO.Runtime.Common.Logging.Factory
{
    /// <summary>
    /// Logger bound to one module name. Exception, system and trace writes each go through their
    /// own category; failures are swallowed so logging never throws to the caller.
    /// </summary>
    internal class VALRELIOLog : IGTPLog, IFilterableVALRELIOLog
    {
        /// <summary>
        /// Name given at construction; used only when the current request carries no component
        /// name.
        /// </summary>
        private string _moduleName = string.Empty;

        public string ModuleName
        {
            get
            {
                return _moduleName;
            }
        }

        /// <summary>
        /// Filled once per process by the static constructor and stamped on every trace record.
        /// </summary>
        private static string _hostName = "";

        public static string HostName
        {
            get
            {
                return VALRELIOLog._hostName;
            }
        }

        /// <summary>
        /// Null when no session context is set; read fresh on each access rather than stored.
        /// </summary>
        public string UserID
        {
            get
            {
                if (DataContextManager.SessionContext != null)
                {
                    return DataContextManager.SessionContext.UserID;
                }
                return null;
            }
        }

        /// <summary>
        /// 0 when no request context is set.
        /// </summary>
        public long RequestID
        {
            get
            {
                if (DataContextManager.RequestContext != null)
                {
                    return DataContextManager.RequestContext.RequestId;
                }
                return 0;
            }
        }

        /// <summary>
        /// The request's BizComponentName wins over the constructor's name, and a null or empty
        /// component name falls back to it. For example, a logger made for "Orders" writing during
        /// a request whose component is "Billing" reports "Billing".
        /// </summary>
        private string GetCurrentModuleName()
        {
            string name = "";
            if (DataContextManager.RequestContext != null)
            {
                name= DataContextManager.RequestContext.BizComponentName;
            }

            if (!string.IsNullOrEmpty(name))
                return name;

            return this._moduleName;
        }

        static VALRELIOLog()
        {
            _hostName = Dns.GetHostName();
        }

        public VALRELIOLog(string moduleName)
        {
            _moduleName = moduleName;
        }

        /// <summary>
        /// Compares only against the trace category's configured level. Unlike the write methods,
        /// it ignores the category's Enabled flag and the filters, so true does not guarantee that
        /// a record is written.
        /// </summary>
        public bool EnableWriteTraceLog(LogLevel logLevel)
        {
            LogCategory logConfig = VALRELIOLogManager.LogConfig.Logs;
            return EnableLevel(logConfig.Trace.Level, logLevel);
        }

        /// <summary>
        /// Same level-only check as EnableWriteTraceLog, for the system category.
        /// </summary>
        public bool EnableWriteSystemLog(LogLevel logLevel)
        {
            LogCategory logConfig = VALRELIOLogManager.LogConfig.Logs;
            return EnableLevel(logConfig.System.Level, logLevel);
        }

        /// <summary>
        /// Exception variant: passes the exception type and no level, so only the category's
        /// filters decide.
        /// </summary>
        private bool EnabledLog(string logCategory, Type exceptionType)
        {
            var context = new FilterContext { Type = exceptionType, LogCategory = logCategory, ModuleName = this.GetCurrentModuleName() };
            return VALRELIOFilterManager.Enabled(context);
        }

        /// <summary>
        /// A disabled category or LogLevel.Off returns false before any filter runs. A level that
        /// compares below the configured one is dropped the same way, so filters only see writes
        /// that already pass the level check.
        /// </summary>
        private bool EnabledLog(string logCategory, BaseCategory category, LogLevel level)
        {
            if (category.Enabled)
            {
                if (level == LogLevel.Off || level < category.Level)
                    return false;

                var context = new FilterContext
                {
                    LogCategory = logCategory,
                    ModuleName = this.GetCurrentModuleName()
                };

                return VALRELIOFilterManager.Enabled(context);
            }
            return false;
        }

        /// <summary>
        /// True when the requested level equals the configured one or comes after it in the enum's
        /// order.
        /// </summary>
        private static bool EnableLevel(LogLevel configLogLevel, LogLevel inputLoglevel)
        {
            return inputLoglevel >= configLogLevel;
        }

        public void WriteExceptionLog(Exception exception, string message)
        {
            // A null exception is ignored rather than producing an empty record.
            if (exception == null)
                return;
            
            InnerWriteExceptionLog(exception, message);
        }

        public void WriteExceptionLog(Exception exception, Action<FormatMessageHandler> callback)
        {
            if (exception == null)
                return;

            // The wrapper defers the callback until the record reads the message through ToString.
            InnerWriteExceptionLog(exception, new FormatMessageCallbackFormattedMessage(callback));
        }

        public void WriteExceptionLog(Exception exception)
        {
            // The cast selects the callback overload; its null callback yields a wrapper whose
            // ToString returns null.
            this.WriteExceptionLog(exception, (Action<FormatMessageHandler>)null);
        }

        /// <summary>
        /// The exception category's filters form an exclude list, so a record is written when they
        /// do not match the exception's type.
        /// </summary>
        private void InnerWriteExceptionLog(Exception exception, object message)
        {
            try
            {
                // With no exception filters configured, the filter collection returns false for
                // any exception type, so the negation lets the record be written.
                if (!EnabledLog(LogCategory.EXCEPTION, exception.GetType()))
                {
                    // RequestID, UserID and module name are sampled now, on the caller's thread.
                    VALRELIOLogManager.PushLog(new ExceptionLogRecord(exception, message, this.RequestID, this.UserID, this.GetCurrentModuleName()));
                }
            }
            catch
            {
            }
        }

        public void WriteSystemLog(LogLevel logLevel, string message)
        {
            try
            {
                // LogConfig is read on every call, so a configuration reloaded by Initialize
                // applies to loggers that already exist.
                if (EnabledLog(LogCategory.SYSTEM, VALRELIOLogManager.LogConfig.Logs.System, logLevel))
                {
                    VALRELIOLogManager.PushLog(new SystemLogRecord(message, logLevel, this.GetCurrentModuleName()));
                }
            }
            catch
            {
            }
        }

        public void WriteSystemLog(LogLevel logLevel, Action<FormatMessageHandler> callback)
        {
            try
            {
                if (EnabledLog(LogCategory.SYSTEM, VALRELIOLogManager.LogConfig.Logs.System, logLevel))
                {
                    // SystemLogRecord calls ToString on the wrapper in its constructor, so the
                    // callback runs here, only after the level and filter checks have passed.
                    VALRELIOLogManager.PushLog(new SystemLogRecord(new FormatMessageCallbackFormattedMessage(callback), logLevel, this.GetCurrentModuleName()));
                }
            }
            catch
            {
            }
        }

        public void WriteTraceLog(LogLevel logLevel, Action<FormatMessageHandler> callback)
        {
            try
            {
                if (EnabledLog(LogCategory.TRACE, VALRELIOLogManager.LogConfig.Logs.Trace, logLevel))
                {
                    // -1 marks a standalone trace entry that has no Begin to pair with.
                    this.InnerWriteTraceLog(-1, TraceType.Default, logLevel, new FormatMessageCallbackFormattedMessage(callback));
                }
            }
            catch
            {
            }
        }

        public void WriteTraceLog(LogLevel logLevel, string message)
        {
            try
            {
                if (EnabledLog(LogCategory.TRACE, VALRELIOLogManager.LogConfig.Logs.Trace, logLevel))
                {
                    this.InnerWriteTraceLog(-1, TraceType.Default, logLevel, message);
                }
            }
            catch
            {
            }
        }

        public void EndWriteTraceLog(long beginLogKey, LogLevel logLevel, Action<FormatMessageHandler> callback)
        {
            try
            {
                if (EnabledLog(LogCategory.TRACE, VALRELIOLogManager.LogConfig.Logs.Trace, logLevel))
                {
                    // beginLogKey becomes the End record's group ID so it can be matched to its
                    // Begin; a long.MinValue key from a suppressed Begin is copied as is.
                    this.InnerWriteTraceLog(beginLogKey, TraceType.End, logLevel, new FormatMessageCallbackFormattedMessage(callback));
                }
            }
            catch
            {
            }
        }

        public void EndWriteTraceLog(long beginLogKey, LogLevel logLevel, string message)
        {
            try
            {
                if (EnabledLog(LogCategory.TRACE, VALRELIOLogManager.LogConfig.Logs.Trace, logLevel))
                {
                    this.InnerWriteTraceLog(beginLogKey, TraceType.End, logLevel, message);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the record's group ID, which is a fresh sequence number for a Begin record and
        /// the passed key otherwise.
        /// </summary>
        private long InnerWriteTraceLog(long beginLogKey, TraceType traceType, LogLevel logLevel, object message)
        {
            var logRecord = new TraceLogRecord(traceType, message, logLevel, this.RequestID, this.UserID, HostName, beginLogKey, this.GetCurrentModuleName());
            VALRELIOLogManager.PushLog(logRecord);

            return logRecord.GroupId;
        }

        public long BeginWriteTraceLog(LogLevel logLevel, Action<FormatMessageHandler> callback)
        {
            try
            {
                if (EnabledLog(LogCategory.TRACE, VALRELIOLogManager.LogConfig.Logs.Trace, logLevel))
                {
                    // The returned key is what EndWriteTraceLog expects in order to close the
                    // pair.
                    return this.InnerWriteTraceLog(-1, TraceType.Begin, logLevel, new FormatMessageCallbackFormattedMessage(callback));
                }
            }
            catch
            {

            }

            // long.MinValue signals that no Begin record was written, whether it was filtered out
            // or the write failed.
            return long.MinValue;
        }

        public long BeginWriteTraceLog(LogLevel logLevel, string message)
        {
            try
            {
                if (EnabledLog(LogCategory.TRACE, VALRELIOLogManager.LogConfig.Logs.Trace, logLevel))
                {
                    return this.InnerWriteTraceLog(-1, TraceType.Begin, logLevel, message);
                }
            }
            catch
            {
            }

            return long.MinValue;
        }

        #region

        /// <summary>
        /// Holds a formatting callback and produces its text on the first ToString, then caches the
        /// result.
        /// </summary>
        private class FormatMessageCallbackFormattedMessage : System.Object
        {
            readonly Action<FormatMessageHandler> formatMessageCallback;
            /// <summary>
            /// Null unless the two-argument constructor is used, in which case string.Format falls
            /// back to the current culture.
            /// </summary>
            readonly IFormatProvider formatProvider;
            /// <summary>
            /// Volatile so that a value cached on one thread is read fresh on another.
            /// </summary>
            volatile string cachedMessage;

            public FormatMessageCallbackFormattedMessage(Action<FormatMessageHandler> formatMessageCallback)
            {
                this.formatMessageCallback = formatMessageCallback;
            }

            public FormatMessageCallbackFormattedMessage(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback)
            {
                this.formatProvider = formatProvider;
                this.formatMessageCallback = formatMessageCallback;
            }

            /// <summary>
            /// Handed to the callback as the handler. With no arguments the format string is kept
            /// verbatim, so braces in it are not parsed; with arguments, a callback m =&gt; m("{0}
            /// rows", 3) caches "3 rows".
            /// </summary>
            string FormatMessage(string format, params object[] args)
            {
                if (args.Length == 0)
                {
                    this.cachedMessage = format;
                }
                else
                {
                    this.cachedMessage = string.Format(this.formatProvider, format, args);
                }

                return this.cachedMessage;
            }

            public override string ToString()
            {
                // Runs the callback only while nothing is cached; a null callback leaves the
                // result null.
                if ((cachedMessage == null) && (formatMessageCallback != null))
                {
                    formatMessageCallback(FormatMessage);
                }

                return cachedMessage;
            }
        }

        #endregion
    }
}
