using System;

namespace VALRELIO.Runtime.Common
{
	/// <summary>
	/// 存在的业务异常
	/// </summary>
	public class VALRELIOBizException : VALRELIOException
	{
	    /// <summary>
	    /// 异常类型名称
	    /// </summary>
		public override string TypeName
		{
			// Always reports this base class name, even for subclasses that do not override it.
			get { return typeof(VALRELIOBizException).Name; }
		}
        /// <summary>
        /// 异常构造函数
        /// </summary>
        /// <param name="errorNumber"> 错误代码</param>
        protected VALRELIOBizException(string errorNumber) : this(errorNumber, (object[])null)
		{
		}

        /// <summary>
        /// 异常构造函数
        /// </summary>
        /// <param name="errorNumber">  错误代码</param>
        /// <param name="parameters">错误参数</param>
        protected VALRELIOBizException(string errorNumber, object[] parameters) : this(null, errorNumber, parameters)
		{
		}

        /// <summary>
        /// 异常构造函数
        /// </summary>
        /// <param name="errorNumber"> 错误代码</param>
        /// <param name="parameter">错误参数</param>
        protected VALRELIOBizException(string errorNumber, string parameter) : this(null, errorNumber, new object[] { parameter })
		{
		}

        /// <summary>
        /// 异常构造函数
        /// </summary>
        /// <param name="innerException">  内部异常</param>
        /// <param name="errorNumber">错误代码</param>
        /// <param name="parameters">错误参数</param>
        protected VALRELIOBizException(Exception innerException, string errorNumber, object[] parameters) : base(innerException, errorNumber, parameters)
		{

		}
        /// <summary>
        /// 业务异常构造函数
        /// </summary>
        /// <param name="innerException">错误内部异常</param>
        /// <param name="prefix"> 错误信息前缀</param>
        /// <param name="errorNumber">错误代码</param>
        /// <param name="parameters">错误参数</param>
        public VALRELIOBizException(Exception innerException, string prefix, string errorNumber, object[] parameters) : base(innerException, errorNumber, parameters)
        {
            // The prefix is set after the base constructor has run, so anything the base builds
            // from ErrorCodePrefix does not yet see it.
            this.ErrorCodePrefix = prefix;
        }
	}
}
