namespace VALRELIO.Runtime.Validation
{
    /// <summary>
    /// Helper that encapsulates the knowledge of how to build a <see cref="Validator"/> for a given <see cref="ValueAccess"/>.
    /// </summary>
    public class ValueAccessValidatorBuilder : CompositeValidatorBuilder
    {
        ValueAccess valueAccess;

        /// <summary>Initializes a new instance of the <see cref="ValueAccessValidatorBuilder"/> class.</summary>
        /// <param name="valueAccess">The <see cref="ValueAccess"/> to validate.</param>
        /// <param name="validatedElement">Description of the validation elements to apply to the owner of <paramref name="valueAccess"/></param>
        public ValueAccessValidatorBuilder(ValueAccess valueAccess, IValidatedElement validatedElement)
            : base(validatedElement)
        {
            this.valueAccess = valueAccess;
        }

        /// <summary>Creates a <see cref="Validator"/> instance for the given value access and validation composition of the underlying <see cref="IValidatedElement"/>.</summary>
        /// <returns><see cref="Validator"/> instance or <see langword="null"/> if no instance can be built.</returns>
        protected override Validator DoGetValidator()
        {
            // The composite built by the base from the element's descriptors is wrapped so it runs
            // on the value read through valueAccess. The wrapper is created whatever the base
            // returns, so this method itself never returns null.
            return new Validators.ValueAccessValidator(valueAccess, base.DoGetValidator());
        }

        /// <summary>The <see cref="ValueAccess"/> to validate.</summary>
        public ValueAccess ValueAccess
        {
            get { return valueAccess; }
        }
    }
}
