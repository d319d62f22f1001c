namespace Prometheus.Binding.Validation.Rules
{
    /// <summary>
    /// Severity of a failed validation.
    /// </summary>
    public enum proValidationResultType
    {
        Error,
        Warning
    }
}
