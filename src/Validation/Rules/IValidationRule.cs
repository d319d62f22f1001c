namespace Prometheus.Binding.Validation.Rules
{
    public interface IValidationRule
    {
        /// <summary>
        /// Failure is signalled by throwing; returning normally means the value passed.
        /// </summary>
        void Validate(object value, object dataContext);

        ValidationRuleOrder ValidationOrder { get; }
    }
}
