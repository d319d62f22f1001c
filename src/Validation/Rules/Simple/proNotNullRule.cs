/*
 * Fails only when the value is null, so an empty string, zero or any other object passes.
 */
using System.Windows.Controls;
using Prometheus.Binding.Core;

namespace Prometheus.Binding.Validation.Rules.Simple
{
    public class proNotNullRule : proValidationRuleBase
    {
        public proNotNullRule()
        {
            this.ErrorText = "You must provide a value";
        }

        public override void Validate(object value, object dataContext)
        {
            if (value == null)
                this.ThrowInvalid();
        }
    }
}
