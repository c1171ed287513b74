using System;
using VALRELIO.Runtime.Common.Logging;
using System.Collections.Generic;

namespace VALRELIO.Runtime.Common
{
    /// <summary>
    /// 批量操作异常
    /// </summary>
    public class VALRELIOBatchException : VALRELIOException
    {   
        /// <summary>
        /// 根据异常类型获取该类异常的类型名称
        /// </summary>
        /// <returns>字符串<see cref="VALRELIOBatchException"/></returns>
        public override string TypeName
        {
            // Fixed literal equal to the class name; subclasses report it too unless they override
            // it.
            get { return "VALRELIOBatchException"; }
        }

        /// <summary>
        /// 初始化<see cref="VALRELIOBatchException"/>实例
        /// </summary>
        /// <param name="errorNumber">错误号</param>
        protected VALRELIOBatchException(string errorNumber) : this(errorNumber, (object[])null)
        {
        }

        /// <summary>
        /// 初始化<see cref="VALRELIOBatchException"/>实例
        /// </summary>
        /// <param name="errorNumber">错误号</param>
        /// <param name="parameters">错误参数</param>
        protected VALRELIOBatchException(string errorNumber, object[] parameters)
            : this(null, errorNumber, parameters)
        {
        }
        /// <summary>
        /// 初始化<see cref="VALRELIOBatchException"/>实例
        /// </summary>
        /// <param name="errorNumber">错误号</param>
        /// <param name="parameter">单个错误参数</param>
        protected VALRELIOBatchException(string errorNumber, string parameter)
            : this(errorNumber, new object[] { parameter })
        {
        }

        /// <summary>
        /// 初始化<see cref="VALRELIOBatchException"/>实例
        /// </summary>
        /// <param name="errorNumber">错误号</param>
        /// <param name="parameters">错误参数</param>
        protected VALRELIOBatchException(Exception innerException, string errorNumber, object[] parameters)
            : base(innerException, errorNumber, parameters)
        {
            // The list lives in Exception.Data, and Exceptions reads it back by key. Every
            // protected constructor chains down to this one, so the list always exists once
            // construction ends. For example, the single-string overload wraps its argument in a
            // one-element array first.
            Data["exceptions"] = new List<VALRELIOException>();
        }

        /// <summary>
        /// 初始化<see cref="VALRELIOBatchException"/>实例
        /// </summary>
        /// <param name="errorNumber">错误号</param>
        /// <param name="parameters">错误参数</param>
        public VALRELIOBatchException(Exception innerException, string prefix, string errorNumber, object[] parameters)
            : base(innerException, errorNumber, parameters)
        {
            // Public entry point that also sets a prefix; it must create the list itself because
            // it does not chain to the constructor above.
            Data["exceptions"] = new List<VALRELIOException>();
            // Assigned after the base constructor has run, so the base sees no prefix during its
            // own setup.
            ErrorCodePrefix = prefix;
        }

        /// <summary>
        /// 批量异常
        /// <see cref="VALRELIOBatchException"/>
        /// </summary>
        public IList<VALRELIOException> Exceptions
        {
            // Data is writable by any holder of the exception; if the entry is replaced with
            // another type this cast throws.
            get { return (IList<VALRELIOException>)Data["exceptions"]; }
        }

        /// <summary>
        /// 向集合中添加异常
        /// </summary>
        /// <param name="e">异常</param>
        public void AddException(VALRELIOException e)
        {
            // A null item is accepted and counts toward HasException.
            Exceptions.Add(e);
        }

        /// <summary>
        /// 判断是否有异常
        /// </summary>
        public bool HasException()
        {
            // True as soon as one exception has been added, whatever its content.
            return Exceptions.Count > 0;
        }
    }
}
