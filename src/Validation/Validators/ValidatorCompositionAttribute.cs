using System;

namespace VALRELIO.Runtime.Validation.Validators
{
    /// <summary>
    /// Defines how a class or property can control composition of applied validation attributes via
    /// the <see cref="CompositionType"/> property.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Class,
        AllowMultiple = true,
        Inherited = false)]
    public sealed class ValidatorCompositionAttribute : BaseValidationAttribute
    {
        /// <summary>
        /// Set only in the constructor, so the composition cannot change after the attribute is
        /// built.
        /// </summary>
        private CompositionType _compositionType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidatorCompositionAttribute"/> class.
        /// </summary>
        /// <param name="compositionType"><see cref="CompositionType"/> that describes how the validatation should be applied.</param>
        public ValidatorCompositionAttribute(CompositionType compositionType)
            : base()
        {
            this._compositionType = compositionType;
        }

        /// <summary>
        /// Internal, so only the validation assembly reads the composition; callers outside can set
        /// it only through the constructor.
        /// </summary>
        internal CompositionType CompositionType
        {
            get { return _compositionType; }
        }
    }
}
