/*
 * Checks whether a string can be converted to a target type using that type's TypeConverter. With
 * negated set, strings that do convert fail instead. The Validator<string> base sends values of
 * other types straight to a type-mismatch result. ValidatorArgumentsValidatorHelper only guards
 * that the target type is not null.
 */
using System;
using System.ComponentModel;

namespace VALRELIO.Runtime.Validation.Validators
{
    /// <summary>
    /// 校验字符串能否转换为目标类型
    /// </summary>
    public class TypeConversionValidator : Validator<string>
    {
        private readonly Type _targetType;
        private readonly bool _negated;

        /// <summary>
        /// 初始化<see cref="TypeConversionValidator"/>实例
        /// </summary>
        /// <param name="targetType">目标类型</param>
        /// <param name="negated">为 true 时，能转换的字符串校验失败</param>
        public TypeConversionValidator(Type targetType, bool negated)
            : base(null, null)
        {
            _targetType = targetType;
            _negated = negated;
        }

        /// <summary>
        /// The target type's TypeConverter decides: a string it converts passes, unless negated.
        /// </summary>
        protected override void DoValidate(string objectToValidate, object currentTarget, ValidationURI validationUri, ValidationResults validationResults)
        {
            bool converted;
            try
            {
                // The converted value is discarded. Any exception from the converter counts as
                // "not convertible". For int, "forty-two" throws FormatException-wrapped errors
                // and a null string throws NotSupportedException.
                TypeDescriptor.GetConverter(_targetType).ConvertFromString(objectToValidate);
                converted = true;
            }
            catch (Exception)
            {
                converted = false;
            }
            // The result is logged when the outcome equals negated. Not negated: "42" for int
            // converts and passes, while "forty-two" fails. Negated: "42" fails and "forty-two"
            // passes.
            if (converted == _negated)
            {
                // {0} receives the string and {1} the target type's full name, for example
                // "System.Int32".
                LogValidationResult(validationResults, string.Format(MessageTemplate, objectToValidate, _targetType.FullName), currentTarget, validationUri);
            }
        }

        protected override string DefaultMessageTemplate
        {
            // The default wording follows negated, so the message matches which outcome was
            // rejected.
            get { return _negated ? "值\"{0}\"不应能转换为{1}类型" : "值\"{0}\"不能转换为{1}类型"; }
        }
    }

    /// <summary>
    /// 校验器参数的检查
    /// </summary>
    public static class ValidatorArgumentsValidatorHelper
    {
        /// <summary>
        /// 检查类型转换校验器的目标类型
        /// </summary>
        public static void ValidateTypeConversionValidator(Type targetType)
        {
            // Only a null target type is rejected here. Any non-null type is accepted, including
            // one whose converter cannot convert from strings; such a type makes every value fail
            // the check unless negated.
            if (targetType == null)
            {
                throw new ArgumentNullException("targetType");
            }
        }
    }
}
