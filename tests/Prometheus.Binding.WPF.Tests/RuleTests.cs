/*
 * Exercises validation rules by calling Validate(value, dataContext) directly. A passing rule
 * returns, and a failing rule throws proValidationException whose Message is the rule's error text
 * and whose Type is Error unless InvalidResultType changes it. The tests cover simple rules one at
 * a time, composite rules that combine inner rules under Or or And, an inverting rule, and a rule
 * that defers to a ValidateBy handler. One rule reads its Parameter from a UseParameter handler. A
 * file-existence rule is checked against a real temporary file, which is deleted before the
 * failing case.
 */
using System;
using System.IO;
using Prometheus.Binding.ReadOnly;
using Prometheus.Binding.Validation.Rules;
using Prometheus.Binding.Validation.Rules.Advanced;
using Prometheus.Binding.Validation.Rules.Simple;
using Xunit;

namespace Prometheus.Binding.WPF.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Passes only when the value equals the Parameter that a UseParameter handler supplies.
        /// </summary>
        private class EqualsParameterRule : proValidationRuleBase
        {
            /// <summary>
            /// With no UseParameter handler attached, reading Parameter here throws
            /// InvalidOperationException, which ParameterComesFromUseParameterHandler relies on.
            /// </summary>
            public override void Validate(object value, object dataContext)
            {
                // Static object.Equals compares boxed ints by value, so a value of 5 matches a
                // Parameter of 5.
                if (!Equals(value, Parameter))
                    ThrowInvalid();
            }
        }

        [Fact]
        public void FailingRuleThrowsItsErrorTextAsError()
        {
            var rule = new proIsUnsignedIntegerRule();
            // "7" is a positive integer, so this call returns; "-1" and "0" both fail.
            rule.Validate("7", null);

            var ex = Assert.Throws<proValidationException>(() => rule.Validate("-1", null));
            Assert.Equal("Value must be positive and integer", ex.Message);
            Assert.Equal(proValidationResultType.Error, ex.Type);
        }

        [Fact]
        public void InvalidResultTypeWarningMakesTheFailureAWarning()
        {
            // Only the Type changes to Warning; the message stays the rule's own error text.
            var rule = new proNotNullRule { InvalidResultType = proValidationResultType.Warning };

            var ex = Assert.Throws<proValidationException>(() => rule.Validate(null, null));
            Assert.Equal(proValidationResultType.Warning, ex.Type);
            Assert.Equal("You must provide a value", ex.Message);
        }

        [Fact]
        public void SimpleRulesRejectOnlyWhatTheyForbid()
        {
            Assert.Throws<proValidationException>(() => new proIsUnsignedIntegerRule().Validate("0", null));
            // Null fails this rule, unlike proIsUnsignedDecimal and proOneWordRule, which accept
            // it.
            Assert.Throws<proValidationException>(() => new proIsUnsignedIntegerRule().Validate(null, null));

            // proNotNullRule accepts the empty string; only proNotEmptyStringRule rejects it.
            new proNotNullRule().Validate("", null);
            Assert.Throws<proValidationException>(() => new proNotEmptyStringRule().Validate("", null));

            var positive = new proIsUnsignedDecimal();
            Assert.Equal("Value must be positive", Assert.Throws<proValidationException>(() => positive.Validate("0", null)).Message);
            Assert.Throws<proValidationException>(() => positive.Validate("abc", null));
            positive.Validate(null, null);
            // CanBeZero relaxes the check from above zero to not below zero, and the failure
            // message changes with it.
            var notNegative = new proIsUnsignedDecimal { CanBeZero = true };
            notNegative.Validate("0", null);
            Assert.Equal("Value must not be negative", Assert.Throws<proValidationException>(() => notNegative.Validate("-2", null)).Message);

            var oneWord = new proOneWordRule();
            oneWord.Validate("Word", null);
            // Null passes here, while "two words" fails.
            oneWord.Validate(null, null);
            Assert.Equal("Bad format:one word", Assert.Throws<proValidationException>(() => oneWord.Validate("two words", null)).Message);
        }

        [Fact]
        public void MultiRuleUnderOrFailsOnlyWhenEveryRuleFails()
        {
            var rule = new proMultiValidationRule();
            rule.Rules.Add(new proNotEmptyStringRule());
            rule.Rules.Add(new proOneWordRule());

            // Under the default Or, "two words" passes because proNotEmptyStringRule accepts it,
            // even though proOneWordRule does not.
            rule.Validate("two words", null);
            var ex = Assert.Throws<proValidationException>(() => rule.Validate("", null));
            // The message is a fixed header followed by each failing rule's text in rule order,
            // each on its own line starting with " -".
            Assert.Equal("Не выполнено ни одно из условий:\n -String must not be empty\n -Bad format:one word", ex.Message);
        }

        [Fact]
        public void MultiRuleUnderAndFailsWhenOneRuleFails()
        {
            var rule = new proMultiValidationRule { Operator = proBooleanOperatorType.And };
            rule.Rules.Add(new proNotEmptyStringRule());
            rule.Rules.Add(new proOneWordRule());

            rule.Validate("word", null);
            var ex = Assert.Throws<proValidationException>(() => rule.Validate("two words", null));
            // Under And, only the rule that failed is listed, after a different header.
            Assert.Equal("Не выполнено одно из условий:\n -Bad format:one word", ex.Message);

            // Setting ErrorText replaces the composed message entirely.
            rule.ErrorText = "Enter one word";
            Assert.Equal("Enter one word", Assert.Throws<proValidationException>(() => rule.Validate("two words", null)).Message);
        }

        [Fact]
        public void InvertedRuleFailsWhenItsRulePasses()
        {
            var rule = new proInvertedValidationRule { InvertedRule = new proNotNullRule() };

            // The inner proNotNullRule fails on null, so the inverted rule passes; a non-null
            // value makes it fail.
            rule.Validate(null, null);
            Assert.Throws<proValidationException>(() => rule.Validate("value", null));
            // Without an InvertedRule, Validate throws InvalidOperationException rather than
            // reporting a validation failure.
            Assert.Throws<InvalidOperationException>(() => new proInvertedValidationRule().Validate(null, null));
        }

        [Fact]
        public void DelegateRuleValidatesThroughItsHandler()
        {
            var rule = new jDelegateValidationRule();
            object seenValue = null, seenContext = null;
            // The handler receives the value as Parameter1 and the data context as Parameter2. It
            // fails the rule by throwing proValidationException itself.
            rule.ValidateBy += (sender, e) =>
            {
                seenValue = e.Parameter1;
                seenContext = e.Parameter2;
                if (e.Parameter1 == null)
                    throw new proValidationException("No value");
            };

            var context = new object();
            rule.Validate("value", context);
            Assert.Equal("value", seenValue);
            Assert.Same(context, seenContext);
            Assert.Equal("No value", Assert.Throws<proValidationException>(() => rule.Validate(null, context)).Message);

            // With no ValidateBy handler attached, Validate throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => new jDelegateValidationRule().Validate("value", null));
        }

        [Fact]
        public void ParameterComesFromUseParameterHandler()
        {
            var rule = new EqualsParameterRule();
            Assert.Throws<InvalidOperationException>(() => rule.Validate(5, null));

            // Once the handler sets e.Parameter to 5, the rule has a value to compare against.
            rule.UseParameter += (sender, e) => e.Parameter = 5;
            rule.Validate(5, null);
            Assert.Throws<proValidationException>(() => rule.Validate(6, null));
        }

        [Fact]
        public void FileExistsRuleChecksTheFileSystem()
        {
            var rule = new proFileExistsRule();
            // GetTempFileName creates an empty file, so the path exists for the passing case.
            string path = Path.GetTempFileName();
            try
            {
                rule.Validate(path, null);
            }
            finally
            {
                // The finally block removes the file even if Validate throws, and the same path
                // then serves as the missing-file case.
                File.Delete(path);
            }

            Assert.Equal("There is no such file", Assert.Throws<proValidationException>(() => rule.Validate(path, null)).Message);
            // An int is rejected as well, with a proValidationException.
            Assert.Throws<proValidationException>(() => rule.Validate(42, null));
        }
    }
}
