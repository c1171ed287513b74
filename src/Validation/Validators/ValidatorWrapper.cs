/*
 * Adapts a non-generic Validator to Validator<T> by handing DoValidate straight to the wrapped
 * instance. It then logs the outcome through a logger obtained for typeof(T): a Debug trace when
 * the results are valid, and an Error trace with the results text otherwise. Any exception from
 * the wrapped validator is written with WriteExceptionLog and then rethrown.
 */
using System;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Validation.Validators
{
    /// <summary>
    /// 将非泛型校验器包装为泛型校验器，并记录校验日志
    /// </summary>
    /// <typeparam name="T">校验对象的类型</typeparam>
    internal sealed class ValidatorWrapper<T> : Validator<T>
    {
        private Validator _wrappedValidator;

        /// <summary>
        /// 初始化<see cref="ValidatorWrapper{T}"/>实例
        /// </summary>
        /// <param name="wrappedValidator">被包装的校验器</param>
        public ValidatorWrapper(Validator wrappedValidator)
            : base(null, null)
        {
            _wrappedValidator = wrappedValidator;
        }

        protected override void DoValidate(T objectToValidate, object currentTarget, ValidationURI validationUri, ValidationResults validationResults)
        {
            Type validatedType = typeof(T);
            IGTPLog logger = VALRELIOLogManager.GetLogger(validatedType);
            try
            {
                _wrappedValidator.DoValidate(objectToValidate, currentTarget, validationUri, validationResults);
                if (validationResults.IsValid)
                {
                    logger.WriteTraceLog(LogLevel.Debug, "校验通过");
                }
                else
                {
                    logger.WriteTraceLog(LogLevel.Error, "校验未通过\r\n" + validationResults.ToString());
                }
            }
            catch (Exception e)
            {
                logger.WriteExceptionLog(e);
                // A bare throw keeps the original stack trace, so callers still see where the
                // wrapped validator failed.
                throw;
            }
        }

        protected override string DefaultMessageTemplate
        {
            get { return null; }
        }
    }
}
