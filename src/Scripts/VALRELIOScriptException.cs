using System;
using VALRELIO.Runtime.Common;

namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// GTP脚本引擎的异常类
    /// </summary>
    public class VALRELIOScriptException : VALRELIORuntimeException
    {
        /// <summary>
        /// 脚本引擎异常的前缀
        /// </summary>
        private const string PREFIX = "SCRIPT";

        /// <summary>
        /// 生成 VALRELIOScriptException 实例
        /// </summary>
        /// <param name="errorCode">指示异常的错误码</param>
        public VALRELIOScriptException(string errorCode)
            : this(errorCode, null)
        {

        }

        /// <summary>
        /// 生成 VALRELIOScriptException 实例
        /// </summary>
        /// <param name="errorCode">指示异常的错误码</param>
        /// <param name="parameters">错误码对应的错误信息的参数</param>
        public VALRELIOScriptException(string errorCode, params object[] parameters)
            : this(null, errorCode, parameters)
        {

        }

        /// <summary>
        /// 生成 VALRELIOScriptException 实例
        /// </summary>
        /// <param name="innerException">内部异常</param>
        /// <param name="errorCode">指示异常的错误码</param>
        public VALRELIOScriptException(Exception innerException, string errorCode)
            : this(innerException, errorCode, null)
        {

        }

        /// <summary>
        /// 生成 VALRELIOScriptException 实例
        /// </summary>
        /// <param name="innerException">内部异常</param>
        /// <param name="errorCode">指示异常的错误码</param>
        /// <param name="parameters">错误码对应的错误信息的参数</param>
        public VALRELIOScriptException(Exception innerException, string errorCode, params object[] parameters)
            : base(innerException, errorCode, parameters)
        {

        }

        /// <summary>
        /// 获取一个值，该值指示异常的错误码的前缀
        /// </summary>
        protected override string ErrorCodePrefix
        {
            // Prefix that marks error codes as coming from the script engine.
            get { return PREFIX; }
        }
    }
}
