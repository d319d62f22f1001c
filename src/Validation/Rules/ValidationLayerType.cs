namespace Prometheus.Binding.Validation.Rules
{
    /// <summary>
    /// Whether a rule checks the raw target value or the converted value.
    /// </summary>
    public enum ValidationRuleOrder
    {
        ValueFromTarget, AfterConvert
    }

    public interface IValidationRule
    {
        void Validate(object value, object dataContext);

        ValidationRuleOrder ValidationOrder { get; }
    }
}
