/*
 * Boolean combine choice; proMultiValidationRule uses it to join rule outcomes.
 */
namespace Prometheus.Binding.ReadOnly
{
    public enum proBooleanOperatorType
    {
        And,Or
    }
}
