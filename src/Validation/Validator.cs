using System;

namespace VALRELIO.Runtime.Validation
{
    /// <summary>
    /// 校验器基类
    /// </summary>
    public abstract class Validator
    {
        private readonly string _messageTemplate;
        private readonly string _tag;

        /// <summary>
        /// 初始化<see cref="Validator"/>实例
        /// </summary>
        /// <param name="messageTemplate">校验失败时的提示信息模板，为空时使用默认模板</param>
        /// <param name="tag">校验结果的标识</param>
        protected Validator(string messageTemplate, string tag)
        {
            _messageTemplate = messageTemplate;
            _tag = tag;
        }

        /// <summary>
        /// 使用中的提示信息模板
        /// </summary>
        public string MessageTemplate
        {
            get { return _messageTemplate ?? DefaultMessageTemplate; }
        }

        /// <summary>
        /// 校验结果的标识
        /// </summary>
        public string Tag
        {
            get { return _tag; }
        }

        /// <summary>
        /// 校验对象并返回校验结果
        /// </summary>
        /// <param name="target">校验对象</param>
        /// <returns>校验结果</returns>
        public ValidationResults Validate(object target)
        {
            var results = new ValidationResults();
            DoValidate(target, target, new ValidationURI(string.Empty), results);
            return results;
        }

        /// <summary>
        /// 校验对象，将校验结果加入<paramref name="validationResults"/>
        /// </summary>
        /// <param name="objectToValidate">校验对象</param>
        /// <param name="currentTarget">校验对象的所有者</param>
        /// <param name="validationUri">校验结果的键</param>
        /// <param name="validationResults">校验结果</param>
        public abstract void DoValidate(object objectToValidate, object currentTarget, ValidationURI validationUri, ValidationResults validationResults);

        /// <summary>
        /// 默认的提示信息模板
        /// </summary>
        protected abstract string DefaultMessageTemplate { get; }

        /// <summary>
        /// 加入一条本校验器产生的校验错误
        /// </summary>
        protected void LogValidationResult(ValidationResults validationResults, string message, object target, ValidationURI key)
        {
            validationResults.AddResult(new ValidationResult(message, target, key, _tag, this));
        }
    }

    /// <summary>
    /// 校验类型为<typeparamref name="T"/>的对象的校验器
    /// </summary>
    /// <typeparam name="T">校验对象的类型</typeparam>
    public abstract class Validator<T> : Validator
    {
        /// <summary>
        /// 初始化<see cref="Validator{T}"/>实例
        /// </summary>
        protected Validator(string messageTemplate, string tag)
            : base(messageTemplate, tag)
        {
        }

        /// <summary>
        /// A value of another type than T is a failed result; null is handed on for reference types.
        /// </summary>
        public override void DoValidate(object objectToValidate, object currentTarget, ValidationURI validationUri, ValidationResults validationResults)
        {
            if (objectToValidate is T || (objectToValidate == null && !typeof(T).IsValueType))
            {
                DoValidate((T)objectToValidate, currentTarget, validationUri, validationResults);
            }
            else
            {
                LogValidationResult(validationResults, string.Format("校验对象的类型不是{0}", typeof(T).FullName), currentTarget, validationUri);
            }
        }

        /// <summary>
        /// 校验类型为<typeparamref name="T"/>的对象
        /// </summary>
        protected abstract void DoValidate(T objectToValidate, object currentTarget, ValidationURI validationUri, ValidationResults validationResults);
    }
}
