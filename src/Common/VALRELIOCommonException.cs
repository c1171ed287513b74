/*
 * Runtime exception for the common module whose error codes carry a prefix, which is "COM" unless
 * a non-empty prefix is given. Every constructor chains to the five-argument one. That constructor
 * passes the inner exception, code and parameters to the base, then applies the prefix and the
 * optional resource name.
 */
using System;


namespace VALRELIO.Runtime.Common
{
    /// <summary>
    /// GTP运行时异常
    /// </summary>
    public class VALRELIOCommonException : VALRELIORuntimeException
    {
        private readonly string _prefix = "COM";

        /// <summary>
        /// The single string here is the error code, not a prefix; the two-string overload below
        /// takes the prefix first.
        /// </summary>
        public VALRELIOCommonException(string errorCode)
            : this(null, null, null, errorCode, null)
        {
        }

        /// <summary>
        /// 创建GTP运行时异常。
        /// </summary>
        /// <param name="prefix">异常编码前缀,默认为"COM"</param>
        /// <param name="errorCode">错误编码</param>
        public VALRELIOCommonException(string prefix, string errorCode)
            : this(prefix, null, null, errorCode, null)
        {
        }

        /// <summary>
        /// Same as the single-code constructor, with format parameters forwarded to the base.
        /// </summary>
        public VALRELIOCommonException(string errorCode, object[] parameters)
            : this(null, null, null, errorCode, parameters)
        {
        }

        /// <summary>
        /// 创建GTP运行时异常。
        /// </summary>
        /// <param name="prefix">异常编码前缀,默认为"COM"</param>
        /// <param name="resourceName">资源名</param>
        /// <param name="errorCode">错误编码</param>
        public VALRELIOCommonException(string prefix, string resourceName, string errorCode)
            : this(prefix, resourceName, null, errorCode, null)
        {
        }


        public VALRELIOCommonException(string prefix, string errorCode, object[] parameters)
            : this(prefix, null, null, errorCode, parameters)
        {
        }

        public VALRELIOCommonException(string prefix, string resourceName, string errorCode, object[] parameters)
            : this(prefix, resourceName, null, errorCode, parameters)
        {
        }


        /// <summary>
        /// 创建GTP运行时异常，并指出该异常的描述是由于另一个原因而引起。
        /// </summary>
        /// <param name="prefix">异常编码前缀,默认为"COM"</param>
        /// <param name="resourceName">资源名</param>
        /// <param name="innerException">另一个原因的 System.Exception 实例。</param>
        /// <param name="errorCode">错误编码</param>
        /// <param name="parameters">参数列表</param>
        public VALRELIOCommonException(string prefix, string resourceName, Exception innerException, string errorCode, object[] parameters)
            : base(innerException, errorCode, parameters)
        {
            // A null or empty prefix keeps the value from the field initializer.
            if (!string.IsNullOrEmpty(prefix))
                this._prefix = prefix;

            // ResourceName is overwritten only when one is given; otherwise the value set by the
            // base is kept.
            if (!string.IsNullOrEmpty(resourceName))
                this.ResourceName = resourceName;
        }


        /// <summary>
        /// 获取异常编码前缀。
        /// </summary>
        protected override string ErrorCodePrefix
        {
            // Returns the prefix chosen at construction.
            get { return this._prefix; }
        }
    }
}
