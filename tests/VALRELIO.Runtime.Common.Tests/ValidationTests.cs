/*
 * Drives the builder that wraps an element's validators around a value read through a ValueAccess.
 * The value is fetched from a dictionary by key, checked by type conversion validators, and
 * combined by And or Or composition, with IgnoreNulls letting null pass. The private classes
 * supply the value access, the descriptors and the element settings the builder consumes, so each
 * test varies only composition, null handling and target types. Results are checked for key path,
 * message and tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Runtime.Validation;
using VALRELIO.Runtime.Validation.Reflection;
using VALRELIO.Runtime.Validation.Validators;
using Xunit;

namespace VALRELIO.Runtime.Common.Tests
{
    public class ValidationTests
    {
        /// <summary>Reads a named entry of a dictionary, as a caller's value access would.</summary>
        private class EntryAccess : ValueAccess
        {
            private readonly string _name;

            public EntryAccess(string name)
            {
                _name = name;
            }

            /// <summary>
            /// Results report this entry name as their key path.
            /// </summary>
            public override string Key { get { return _name; } }

            /// <summary>
            /// Reading fails with a message only when the entry is absent. A present entry holding
            /// null still counts as read, so null reaches the validators.
            /// </summary>
            public override bool GetValue(object source, out object value, out string valueAccessFailureMessage)
            {
                var entries = (IDictionary<string, object>)source;
                valueAccessFailureMessage = entries.ContainsKey(_name) ? null : "没有值 " + _name;
                entries.TryGetValue(_name, out value);
                return valueAccessFailureMessage == null;
            }
        }

        private class ConversionDescriptor : IValidatorDescriptor
        {
            private readonly Type _type;

            public ConversionDescriptor(Type type)
            {
                _type = type;
            }

            /// <summary>
            /// Ignores its arguments and returns a validator that converts string input to the
            /// stored type.
            /// </summary>
            public Validator CreateValidator(IType targetType, IType ownerType, MemberValueAccessBuilder memberValueAccessBuilder)
            {
                return new TypeConversionValidatorAttribute(_type).CreateValidator(typeof(string));
            }
        }

        private class Element : IValidatedElement
        {
            public Element(CompositionType composition, bool ignoreNulls, params Type[] types)
            {
                CompositionType = composition;
                IgnoreNulls = ignoreNulls;
                // One descriptor per type, kept in the order given.
                Descriptors = types.Select(t => (IValidatorDescriptor)new ConversionDescriptor(t)).ToList();
            }

            public List<IValidatorDescriptor> Descriptors;
            public IEnumerable<IValidatorDescriptor> GetValidatorDescriptors() { return Descriptors; }
            public CompositionType CompositionType { get; private set; }
            /// <summary>
            /// Message and tag of the single result an Or composition gives when no validator
            /// passes.
            /// </summary>
            public string CompositionMessageTemplate { get { return "数量无效"; } }
            public string CompositionTag { get { return "amount"; } }
            public bool IgnoreNulls { get; private set; }
            public string IgnoreNullsMessageTemplate { get { return null; } }
            public string IgnoreNullsTag { get { return null; } }
            /// <summary>
            /// Member and TargetType are null, and the descriptors never read them.
            /// </summary>
            public IMember Member { get { return null; } }
            public IType TargetType { get { return null; } }
        }

        private static ValidationResults Validate(Element element, object value)
        {
            // Builds a validator for the qty entry and runs it on a dictionary holding only that
            // entry.
            var validator = new ValueAccessValidatorBuilder(new EntryAccess("qty"), element).GetValidator();
            return validator.Validate(new Dictionary<string, object> { { "qty", value } });
        }

        [Fact]
        public void AndComposition_EveryValidatorMustPass()
        {
            var element = new Element(CompositionType.And, false, typeof(int), typeof(decimal));
            // "12" converts to both int and decimal. "1.5" fails only int, giving one result keyed
            // qty whose message quotes the value.
            Assert.True(Validate(element, "12").IsValid);
            var results = Validate(element, "1.5");
            Assert.False(results.IsValid);
            Assert.Equal("qty", results.Single().Key.Path);
            Assert.Contains("1.5", results.Single().Message);
        }

        [Fact]
        public void OrComposition_OnePassingIsEnough()
        {
            var element = new Element(CompositionType.Or, false, typeof(int), typeof(decimal));
            // "1.5" passes through decimal alone. "abc" fails both and yields one result carrying
            // the element's composition message and tag.
            Assert.True(Validate(element, "1.5").IsValid);
            var result = Validate(element, "abc").Single();
            Assert.Equal("数量无效", result.Message);
            Assert.Equal("amount", result.Tag);
        }

        [Fact]
        public void IgnoreNulls_LetsANullValuePass()
        {
            // With IgnoreNulls, null passes. Without it, null goes to the int conversion and
            // fails.
            Assert.True(Validate(new Element(CompositionType.And, true, typeof(int)), null).IsValid);
            Assert.False(Validate(new Element(CompositionType.And, false, typeof(int)), null).IsValid);
        }

        [Fact]
        public void FailedValueRead_IsAResultWithTheFailureMessage()
        {
            var validator = new ValueAccessValidatorBuilder(new EntryAccess("price"), new Element(CompositionType.And, false, typeof(int))).GetValidator();
            // A missing entry gives exactly one result, carrying the access failure message and
            // the entry name as its path.
            var result = validator.Validate(new Dictionary<string, object>()).Single();
            Assert.Equal("没有值 price", result.Message);
            Assert.Equal("price", result.Key.Path);
        }

        [Fact]
        public void TypeConversionAttribute_ConvertsAndNegates()
        {
            var validator = new TypeConversionValidatorAttribute(typeof(int)).CreateValidator(typeof(string));
            Assert.True(validator.Validate("12").IsValid);
            // The message names the value and the full CLR type name.
            Assert.Equal("值\"x\"不能转换为System.Int32类型", validator.Validate("x").Single().Message);
            // The validator is built for string input, so an int value fails even though it is
            // already an int.
            Assert.False(validator.Validate(12).IsValid);

            // Negated flips both outcomes: convertible text fails and unconvertible text passes.
            var negated = new TypeConversionValidatorAttribute(typeof(int)) { Negated = true }.CreateValidator(typeof(string));
            Assert.False(negated.Validate("12").IsValid);
            Assert.True(negated.Validate("x").IsValid);
            // A null target type is rejected in the constructor.
            Assert.Throws<ArgumentNullException>(() => new TypeConversionValidatorAttribute(null));
        }
    }
}
