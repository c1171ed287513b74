/*
 * Runs a list of validators against the same value and combines their verdicts according to the
 * composition type. The And mode lets every inner validator write into the caller's results
 * directly. The Or mode tries the inner validators one at a time on private result sets. It
 * reports a single composite failure only when none of them passes.
 */
using System.Collections.Generic;

namespace VALRELIO.Runtime.Validation.Validators
{
    /// <summary>
    /// 按组合方式组合多个校验器
    /// </summary>
    internal class CompositeValidator : Validator
    {
        private readonly CompositionType _compositionType;
        private readonly IList<Validator> _validators;
        private readonly bool _ignoreNulls;

        public CompositeValidator(CompositionType compositionType, IList<Validator> validators, bool ignoreNulls, string messageTemplate, string tag)
            : base(messageTemplate, tag)
        {
            _compositionType = compositionType;
            _validators = validators;
            _ignoreNulls = ignoreNulls;
        }

        /// <summary>
        /// And: every validator must pass, and all their results are kept. Or: one passing validator
        /// is enough; when none passes a single result carries the composition's message and tag.
        /// </summary>
        public override void DoValidate(object objectToValidate, object currentTarget, ValidationURI validationUri, ValidationResults validationResults)
        {
            // With ignoreNulls set, a null value yields no results at all, even when an inner
            // validator would reject null.
            if (_ignoreNulls && objectToValidate == null)
            {
                return;
            }
            if (_compositionType == CompositionType.And)
            {
                // Nothing short-circuits: every inner validator runs, even after one has failed.
                // An empty list adds nothing and so passes.
                foreach (var validator in _validators)
                {
                    validator.DoValidate(objectToValidate, currentTarget, validationUri, validationResults);
                }
                return;
            }
            foreach (var validator in _validators)
            {
                // A fresh collection per validator means the failures of the alternatives that
                // were tried are thrown away. Only the composite message below reaches the caller.
                var results = new ValidationResults();
                validator.DoValidate(objectToValidate, currentTarget, validationUri, results);
                if (results.IsValid)
                {
                    return;
                }
            }
            // Also reached with an empty validator list, so Or over no validators always fails.
            // The value fills {0}, and a null value leaves it empty.
            LogValidationResult(validationResults, string.Format(MessageTemplate, objectToValidate), currentTarget, validationUri);
        }

        protected override string DefaultMessageTemplate
        {
            get { return "值\"{0}\"未通过任何一项校验"; }
        }
    }
}
