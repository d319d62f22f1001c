using System.Windows.Markup;

namespace Prometheus.Binding.Validation.Rules.Advanced
{
    /// <summary>
    ///  Validation rule that inverts result of specified validation rule
    /// </summary>
    [ContentProperty("InvertedRule")]
    public class proInvertedValidationRule : proValidationRuleBase
    {
        /// <summary>
        ///  Gets or sets rule that will be inverted
        /// </summary>
        public IValidationRule InvertedRule { get; set; }

        /// <summary>
        /// Any proValidationException from the inner rule, warning or error, makes this rule pass.
        /// If the inner rule passes, this one fails. Other exceptions propagate.
        /// </summary>
        public override void Validate(object value, object dataContext)
        {
            if (InvertedRule == null) throw new System.InvalidOperationException("It is neccessary to provide inverted rule");

            try
            {
                InvertedRule.Validate(value, dataContext);
            }
            catch (proValidationException)
            {
                return;
            }
            ThrowInvalid();
        }



    }
}
