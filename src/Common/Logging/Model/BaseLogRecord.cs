/*
 * Defines the log record types and how each one renders as a single line of quoted,
 * comma-separated fields. BaseLogRecord supplies CreateTime and ModuleName as the first two
 * columns of every row and header, plus the escaping that keeps a record on one line. Exception,
 * system and trace records add their own columns through GetHeader and GetContent, which must list
 * the same columns in the same order. Constructors take all values on the caller's thread,
 * including formatting a deferred message through ToString. Trace records also carry a group ID
 * that links a Begin record to its End.
 */
using System;
using System.Text;
using VALRELIO.Runtime.Config.Runtime;

namespace VALRELIO.Runtime.Common.Logging.Model
{
    [Serializable]
    public abstract class BaseLogRecord
    {
        /// <summary>
        /// Placed between fields; together with the opening and closing quotes added in
        /// BuildRecordString, it wraps every field in double quotes.
        /// </summary>
        public const string SeperateString = "\",\"";
        /// <summary>
        /// Six fraction digits, so times carry microseconds.
        /// </summary>
        protected const string DateFormatString = "yyyy-MM-ddTHH:mm:ss.ffffff";

        public abstract string LogType
        {
            get;
        }

        public DateTime CreateTime { get; set; }

        public string ModuleName { get; set;}

        public abstract string GetContent();

        public abstract string GetHeader();

        /// <summary>
        /// Null or empty input comes back unchanged.
        /// </summary>
        protected string EscapeSpecialChar(string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            // Each character grows to at most two, so doubling the length avoids regrowing the
            // buffer.
            var builder = new StringBuilder(str.Length * 2);
            for (int i = 0; i < str.Length; i++)
            {
                var ch = str[i];
                switch (ch)
                {
                    // CR and LF become a backslash plus a letter, so a record never spans lines.
                    case '\r':
                        builder.Append('\\').Append('r');
                        break;
                    case '\n':
                        builder.Append('\\').Append('n');
                        break;
                    // A quote is doubled as in CSV; for example, say "hi" becomes say ""hi"".
                    case '"':
                        builder.Append('"').Append('"');
                        break;
                    default:
                        builder.Append(ch);
                        break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Example: a SystemLogRecord header renders as
        /// "CreateTime","ModuleName","LogLevel","Description". Columns not passed through
        /// EscapeSpecialChar are appended raw through their ToString.
        /// </summary>
        protected string BuildRecordString(object[] columns, bool isHeader)
        {
            var builder = new StringBuilder(1000);
            builder.Append('"');
            if (isHeader)
            {
                builder.Append("CreateTime");
                builder.Append(SeperateString).Append("ModuleName");
            }
            else
            {
                builder.Append(CreateTime.ToString(DateFormatString));
                builder.Append(SeperateString).Append(this.ModuleName);
            }

            for (int i = 0, length = columns.Length; i < length; i++)
            {
                builder.Append(SeperateString).Append(columns[i]);
            }

            builder.Append('"');

            return builder.ToString();
        }
    }

    [Serializable]
    internal class ExceptionLogRecord : BaseLogRecord
    {
        public override string LogType
        {
            get { return LogCategory.EXCEPTION; }
        }

        public string MehtodName { get; set; }

        public string ClassFullName { get; set; }

        public string AssemblyName { get; set; }

        public string ExceptionType { get; set; }

        public string Details { get; set; }

        public string Message { get; set; }

        public string UserID { get; set; }

        public int ErrorLineNumber { get; set; }

        public int ErrorColumnNumber { get; set; }

        public string FileName { get; set; }

        public long RequestID { get; set; }

        /// <summary>
        /// The caller's message and any loader or aggregate inner messages are folded into Message.
        /// Details keeps the full exception text, including the stack trace.
        /// </summary>
        public ExceptionLogRecord(Exception exception, object message, long requestId, string userId, string moduleName)
        {
            this.RequestID = requestId;
            this.ExceptionType = exception.GetType().FullName;
            this.UserID = userId;
            this.CreateTime = VALRELIOLogManager.CurrentDateTime;
            var messageBuilder = new StringBuilder(exception.Message);
            
            //对模块名称进行设置
            this.ModuleName = moduleName;

            this.Details = exception.ToString();
            if (message != null)
            {
                // A non-null message object is appended through its ToString, so a deferred
                // wrapper runs its callback here.
                messageBuilder.Append(" --> ").Append(message);
            }

            // Only the innermost base exception is inspected, so an outer AggregateException whose
            // base exception is of another type adds nothing.
            var baseException = exception.GetBaseException();
            if (baseException != null)
            {
                if (baseException is System.Reflection.ReflectionTypeLoadException)
                {
                    AppendSubExceptionsMessage(messageBuilder, ((System.Reflection.ReflectionTypeLoadException)baseException).LoaderExceptions);
                }
                else if (baseException is System.AggregateException)
                {
                    AppendSubExceptionsMessage(messageBuilder, ((System.AggregateException)baseException).InnerExceptions);
                }
            }

            // TargetSite is null for an exception that was created but never thrown; the location
            // fields then stay null or 0.
            if (exception.TargetSite != null && exception.TargetSite.DeclaringType != null)
            {
                var declaringType = exception.TargetSite.DeclaringType;

                this.AssemblyName = declaringType.Assembly.GetName().Name;
                this.ClassFullName = declaringType.FullName;

                // Frame 0 is where the exception was thrown. Passing true requests file
                // information, which is null, with line and column 0, when no symbols are
                // available.
                var stackTrace = new System.Diagnostics.StackTrace(exception, true);
                if (stackTrace != null && stackTrace.FrameCount > 0)
                {
                    var stackFrame = stackTrace.GetFrame(0);
                    this.MehtodName = stackFrame.GetMethod().Name;
                    this.ErrorColumnNumber = stackFrame.GetFileColumnNumber();
                    this.ErrorLineNumber = stackFrame.GetFileLineNumber();
                    this.FileName = stackFrame.GetFileName();
                }
            }

            this.Message = messageBuilder.ToString();
        }

        private void AppendSubExceptionsMessage(StringBuilder messageBuilder, System.Collections.Generic.IList<System.Exception> arr)
        {
            if (arr != null)
            {
                foreach (var exception in arr)
                {
                    // A loader exception array may hold null entries.
                    if (exception != null)
                    {
                        // AppendLine puts no separator before the first sub-message, so it follows
                        // the existing text directly; the line breaks are escaped later by
                        // GetContent.
                        messageBuilder.AppendLine(exception.Message);
                    }
                }
            }
        }

        public override string GetHeader()
        {
            // The StackTrace column holds Details, the full exception text.
            return BuildRecordString(new string[] {                
                "RequestID", 
                "UserID", 
                "ExceptionType", 
                "AssemblyName", 
                "ClassFullName",                
                "MehtodName", 
                "FileName", 
                "ErrorColumnNumber", 
                "ErrorLineNumber", 
                "Message", 
                "StackTrace"
            }, true);
        }

        public override string GetContent()
        {
            return BuildRecordString(new object[] {
                this.RequestID,
                this.UserID,                
                this.ExceptionType,
                this.AssemblyName, 
                this.ClassFullName,
                this.MehtodName,
                this.FileName,
                this.ErrorColumnNumber, 
                this.ErrorLineNumber,              
                this.EscapeSpecialChar(this.Message),                
                this.EscapeSpecialChar(this.Details)
            }, false);
        }
    }

    [Serializable]
    internal class SystemLogRecord : BaseLogRecord
    {
        public override string LogType
        {
            get { return LogCategory.SYSTEM; }
        }

        /// <summary>
        /// ToString runs here, so a deferred message is formatted when the record is constructed.
        /// </summary>
        public SystemLogRecord(object message, LogLevel logLevel, string moduleName)
        {
            this.CreateTime =VALRELIOLogManager.CurrentDateTime;
            this.Description = message.ToString();
            this.ModuleName = moduleName;
            this.LogLevel = logLevel;
        }

        public string Description { get; set; }

        public LogLevel LogLevel { get; set; }

        public override string GetContent()
        {
            return BuildRecordString(new object[] {
                this.LogLevel, 
                this.EscapeSpecialChar(this.Description)       
            }, false);
        }

        public override string GetHeader()
        {
            return BuildRecordString(new string[] {
                "LogLevel", 
                "Description"
            }, true);
        }
    }

    [Serializable]
    internal class TraceLogRecord : BaseLogRecord
    {
        public override string LogType
        {
            get { return LogCategory.TRACE; }
        }

        /// <summary>
        /// The static field initializer that sets 0 runs before this body despite its later
        /// position, so the seed ends up as the current tick count and the first Begin group ID is
        /// that count plus one.
        /// </summary>
        static TraceLogRecord()
        {
            _sequenceSeed = DateTime.Now.Ticks;
        }

        public TraceLogRecord(TraceType traceType, object message, LogLevel logLevel, long requestId, string userId, string hostName, long groupId, string moduleName)
        {
            this.CreateTime = VALRELIOLogManager.CurrentDateTime;
            this.ModuleName = moduleName;
            this.RequestID = requestId;
            this.UserID = userId;
            this.TraceType = traceType;

            this.Description = message.ToString();
            this.LogLevel = logLevel;
            this.GroupId = groupId;

            // Begin records take a new sequence number, End records keep their Begin's key, and
            // Default records keep what the caller passed, which is -1 from VALRELIOLog.
            switch (traceType)
            {
                case TraceType.Begin:
                    this.GroupId = GetSequence();
                    break;
                case TraceType.End:
                    this.GroupId = groupId;
                    break;
                default:
                    break;
            }

            // The caller's thread, since records are built before PushLog hands them on.
            this.ThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
            this.HostName = hostName;
        }

        private long GetSequence()
        {
            // Interlocked keeps IDs unique when several threads begin traces at once.
            return System.Threading.Interlocked.Increment(ref _sequenceSeed);
        }

        public long RequestID { get; set; }

        public string UserID { get; set; }

        public string Description { get; set; }

        public TraceType TraceType { get; set; }

        public int ThreadID { get; set; }

        public string HostName { get; set; }

        public LogLevel LogLevel
        {
            get;
            set;
        }

        public override string GetContent()
        {
            return BuildRecordString(new object[] {                
                this.LogLevel, 
                this.TraceType,
                this.GroupId, 
                this.EscapeSpecialChar(this.Description),
                this.RequestID,              
                this.ThreadID, 
                this.UserID
            }, false);
        }

        public override string GetHeader()
        {
            return BuildRecordString(new string[] {                
                "LogLevel", 
                "TraceType",
                "GroupId",
                "Description", 
                "RequestID",              
                "ThreadID", 
                "UserID"
            }, true);
        }

        private static long _sequenceSeed = 0;

        public long GroupId { get; set; }
    }
}
