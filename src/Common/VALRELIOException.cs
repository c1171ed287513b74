/*
 * Exception hierarchy that keeps its error code, parameters, prefix, culture and resource name in
 * Exception.Data rather than in fields. Message is resolved on each read: first an explicit
 * Data["Message"], then a metadata lookup, then a resource bundle, and finally the formatted code
 * itself; runtime exceptions skip the first two steps. Subclasses set the prefix that error codes
 * are formatted under, either fixed by an override or passed to a constructor.
 */
using VALRELIO.Runtime.Resources;
using System;
using System.Globalization;
using System.Text;

namespace VALRELIO.Runtime.Common
{
    [Serializable]
    public abstract class VALRELIOException : ApplicationException
    {
        /// <summary>
        /// Shared empty array, stored when no parameters are given, so Parameters is not null after
        /// construction.
        /// </summary>
        private static object[] EmptyParameters = new object[0];

        /// <summary>
        /// Resource file name used when Data holds no ResourceName.
        /// </summary>
        private static string _exceptionResourceFileName = "Exception";

        public virtual string TypeName
        {
            get { return "VALRELIOException"; }
        }

        public virtual string AssemblyName
        {
            get { return (string)this.Data["Assembly"]; }
            set { this.Data["Assembly"] = value; }
        }

        protected VALRELIOException(string errorCode, object[] parameters)
            : this(null, errorCode, parameters)
        {
        }

        /// <summary>
        /// The base receives a null message because Message is overridden and computed from Data.
        /// </summary>
        protected VALRELIOException(Exception innerException, string errorCode, object[] parameters)
            : base(null, innerException)
        {
            this.Data["ErrorCode"] = errorCode;
            this.Data["Parameters"] = parameters ?? EmptyParameters;
        }

        /// <summary>
        /// Reads the leading number of the code: "1001$Detail" gives 1001, "1001" gives 1001, and a
        /// code with no number before "$" or in the whole string gives 0.
        /// </summary>
        public int ErrorNumber
        {
            get
            {
                var errorCode = this.Data["ErrorCode"];
                string str = errorCode as string;

                int end = str.IndexOf("$");

                int result;
                // end > 0 requires at least one character before "$", so a code that starts with
                // "$" falls through to the whole-string parse.
                if (end > 0 && int.TryParse(str.Substring(0, end), out result))
                {
                    return result;
                }

                if (int.TryParse(str, out result))
                {
                    return result;
                }

                return 0;
            }
        }

        /// <summary>
        /// x_000000格式
        /// </summary>
        public string FormattedErrorNumber
        {
            // Zero-pads the number to six digits, so prefix "CACHE" and number 42 give
            // "CACHE_000042".
            get { return string.Format("{0}_{1:000000}", ErrorCodePrefix, this.ErrorNumber); }
        }

        /// <summary>
        /// x_
        /// </summary>
        public string FormattedErrorCode
        {
            // Uses the raw code, so "1001$Detail" under prefix "RT" gives "RT_1001$Detail"; this
            // string is the key for both message lookups.
            get { return String.Format("{0}_{1}", ErrorCodePrefix, this.Data["ErrorCode"]); }
        }

        public object[] Parameters
        {
            get { return (object[])this.Data["Parameters"]; }
        }

        protected virtual string ErrorCodePrefix
        {
            get { return (string)this.Data["Prefix"]; }
            set { this.Data["Prefix"] = value; }
        }

        public virtual string ResourceName
        {
            get { return (string)(this.Data["ResourceName"] == null ? _exceptionResourceFileName : this.Data["ResourceName"]); }
            set { this.Data["ResourceName"] = value; }
        }

        public virtual CultureInfo Culture
        {
            get
            {
                if (this.Data["Culture"] != null)
                {
                    // Culture is stored as an LCID integer and rebuilt through the cached
                    // CultureInfo lookup.
                    return CultureInfo.GetCultureInfo((int)this.Data["Culture"]);
                }

                return null;
            }
            set { this.Data["Culture"] = value.LCID; }
        }

        public override string Message
        {
            get
            {
                var message = (string)this.Data["Message"];
                if (message != null)
                {
                    return message;
                }

                // The metadata lookup is tried before the resource bundle, and an empty result
                // from either moves on to the next source.
                message = GetMessageFromMetadata();

                if (string.IsNullOrEmpty(message))
                {
                    message = GetMessageFromResource();
                }

                if (!string.IsNullOrEmpty(message))
                    return message;

                return this.FormattedErrorCode;
            }
        }

        private string GetErrorMessage(ResourceContext context)
        {
            return ResourceBundleManager.GetString(context);
        }

        /// <summary>
        /// Unwraps nested TargetInvocationException layers, as thrown by reflection calls, until it
        /// reaches another exception type or a layer with no inner exception.
        /// </summary>
        public static Exception GetNativeException(Exception ex)
        {
            while (ex is System.Reflection.TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            return ex;
        }

        //获取元数据中的错误信息
        protected string GetMessageFromMetadata()
        {
            string key = this.FormattedErrorCode;

            var message = VALRELIOExceptionMetadatCache.GetMessage(key, this.Culture);
            if (!string.IsNullOrEmpty(message))
            {
                // The metadata text is a composite format string whose {0}, {1} and later
                // placeholders take the exception's Parameters in order.
                return string.Format(message.ToString(), this.Parameters);
            }

            return "";
        }

        protected string GetMessageFromResource()
        {
            // The resource id is the formatted code, so the bundle entry for code 1001 under
            // prefix RT is "RT_1001".
            ResourceContext context = new ResourceContext()
            {
                Assembly = this.AssemblyName,
                ResouceName = this.ResourceName,
                Culture = this.Culture,
                ResouceId = this.FormattedErrorCode,
                Args = this.Parameters
            };
            return ResourceBundleManager.GetString(context);
        }
    }

    /// <summary>
    /// 系统异常类，使用错误码格式
    /// </summary>
    public class VALRELIOSystemException : VALRELIOException
    {
        public override string TypeName
        {
            get { return "VALRELIOSystemException"; }
        }

        protected VALRELIOSystemException(string errorNumber)
            : this(errorNumber, (object[])null)
        {
        }

        protected VALRELIOSystemException(string errorNumber, string parameter)
            : this(errorNumber, new object[] { parameter })
        {
        }

        protected VALRELIOSystemException(string errorNumber, object[] parameters)
            : this(null, errorNumber, parameters)
        {
        }

        protected VALRELIOSystemException(Exception innerException, string errorNumber, object[] parameters)
            : base(innerException, errorNumber, parameters)
        {
        }

        /// <summary>
        /// The only constructor that sets a prefix. The ErrorCodePrefix setter writes it to
        /// Data["Prefix"], which a subclass that overrides the getter may ignore.
        /// </summary>
        public VALRELIOSystemException(Exception innerException, string prefix, string errorNumber, object[] parameters)
            : base(innerException, errorNumber, parameters)
        {
            this.ErrorCodePrefix = prefix;
        }
    }

    public class VALRELIORuntimeException : VALRELIOSystemException
    {
        public override string TypeName
        {
            get { return "VALRELIORuntimeException"; }
        }

        /// <summary>
        /// Prefix used when no constructor supplied one.
        /// </summary>
        private const string PREFIX = "RT";

        public VALRELIORuntimeException(string errorNumber)
            : this(errorNumber, (object[])null)
        {
        }

        public VALRELIORuntimeException(string errorNumber, object[] parameters)
            : this(null, errorNumber, parameters)
        {
        }

        public VALRELIORuntimeException(string errorNumber, string parameters)
            : this(null, errorNumber, new object[] { parameters })
        {
        }
        /// <summary>
        /// 异常错误原因
        /// </summary>
        /// <param name="innerException"></param>
        /// <param name="errorNumber"></param>
        /// <param name="parameters"></param>
        public VALRELIORuntimeException(Exception innerException, string errorNumber, object[] parameters)
            : base(innerException, errorNumber, parameters)
        {
        }

        public VALRELIORuntimeException(Exception innerException, string prefix, string errorNumber, object[] parameters)
            : base(innerException, prefix, errorNumber, parameters)
        {
        }

        /// <summary>
        /// Goes straight to the resource bundle, skipping Data["Message"] and the metadata lookup,
        /// and falls back to the formatted code.
        /// </summary>
        public override string Message
        {
            get
            {
                var message = GetMessageFromResource();

                if (!string.IsNullOrEmpty(message))
                {
                    return message;
                }

                return this.FormattedErrorCode;
            }
        }

        protected override string ErrorCodePrefix
        {
            // A prefix given to the constructor wins over the fixed one.
            get { return (string)this.Data["Prefix"] ?? PREFIX; }
        }
    }
}
