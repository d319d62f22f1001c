/*
 * Contract that receives a proValidationException in order to show it.
 */
using Prometheus.Binding.Validation.Rules;

namespace Prometheus.Binding.Validation {
    public interface IShowError {
        void ShowError(proValidationException error);
    }
}
