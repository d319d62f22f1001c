/*
 * Contract for checking a single named property for an error.
 */
namespace Prometheus.Binding.Validation
{
    public interface IDataError
    {
        void CheckError(string property);
    }
}
