namespace VALRELIO.Runtime.Validation.Validators
{
    /// <summary>
    /// 通过<see cref="ValueAccess"/>读取值并用内部校验器校验
    /// </summary>
    public class ValueAccessValidator : Validator
    {
        private readonly ValueAccess _valueAccess;
        private readonly Validator _valueValidator;

        /// <summary>
        /// 初始化<see cref="ValueAccessValidator"/>实例
        /// </summary>
        /// <param name="valueAccess">值访问器</param>
        /// <param name="valueValidator">校验读到的值的校验器</param>
        public ValueAccessValidator(ValueAccess valueAccess, Validator valueValidator)
            : base(null, null)
        {
            _valueAccess = valueAccess;
            _valueValidator = valueValidator;
        }

        /// <summary>
        /// The value is validated under the access's key; a failed read is a result with the
        /// access's failure message.
        /// </summary>
        public override void DoValidate(object objectToValidate, object currentTarget, ValidationURI validationUri, ValidationResults validationResults)
        {
            var key = new ValidationURI(_valueAccess.Key);
            object value;
            string failureMessage;
            if (_valueAccess.GetValue(objectToValidate, out value, out failureMessage))
            {
                _valueValidator.DoValidate(value, objectToValidate, key, validationResults);
            }
            else
            {
                LogValidationResult(validationResults, failureMessage, objectToValidate, key);
            }
        }

        protected override string DefaultMessageTemplate
        {
            get { return null; }
        }
    }
}
