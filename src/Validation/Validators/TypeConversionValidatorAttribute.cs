using System;

namespace VALRELIO.Runtime.Validation.Validators
{
    /// <summary>
    /// This <see cref="Attribute"/> can be placed onto elements in order to configure how
    /// instances of <see cref="TypeConversionValidator"/> are created and configured.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public sealed class TypeConversionValidatorAttribute : ValueValidatorAttribute
    {
        /// <summary>
        /// The type values are converted to, fixed at construction; it is not the type passed later
        /// to DoCreateValidator.
        /// </summary>
        private Type _targetType;

        /// <summary>Initializes a new instance of the <see cref="TypeConversionValidatorAttribute"/> class.</summary>
        /// <param name="targetType">The type that should be converted to.</param>
        public TypeConversionValidatorAttribute(Type targetType)
        {
            // The helper checks the argument before it is stored, so nothing is assigned if it
            // rejects the type.
            ValidatorArgumentsValidatorHelper.ValidateTypeConversionValidator(targetType);
            _targetType = targetType;
        }

        /// <summary>
        /// Creates the <see cref="Validator"/> described by the attribute object.
        /// </summary>
        /// <remarks>
        /// This method is implemented by concrete subclasses to create the actual validator to apply the
        /// semantics expected.
        /// </remarks>
        /// <param name="targetType">Type of the object to validate.</param>
        /// <returns>The created <see cref="Validator"/>.</returns>
        protected override Validator DoCreateValidator(Type targetType)
        {
            // The targetType parameter is not used here; the validator always converts to the type
            // given to the constructor, with Negated taken from the base attribute.
            return new TypeConversionValidator(_targetType, Negated);
        }
    }
}
