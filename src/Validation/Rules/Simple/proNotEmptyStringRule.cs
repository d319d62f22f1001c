/*
 * Fails on null or on a value whose ToString is empty; whitespace passes.
 */
using System;
using System.Windows.Controls;
using Prometheus.Binding.Core;

namespace Prometheus.Binding.Validation.Rules.Simple
{
    public class proNotEmptyStringRule : proValidationRuleBase
    {

        public proNotEmptyStringRule()
        {
            this.ErrorText = "String must not be empty";
        }

        public override void Validate(object value, object dataContext)
        {
            // Non-string values are judged by their text, so any object with a non-empty ToString
            // passes.
            if (value == null || String.IsNullOrEmpty(value.ToString()))
                this.ThrowInvalid();
        }
    }
}
