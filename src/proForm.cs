/*
 * Exposes proReadOnlyForm's internal binding registration and lookup, and proFormBase's element
 * lookup, as public static methods on the form type.
 */
using Prometheus.Binding.Core;
using Prometheus.Binding.ReadOnly;
using Prometheus.Binding.Validation;

namespace Prometheus.Binding
{
    public class proForm : proValidationForm
    {
        public static void SetproBinding(System.Windows.FrameworkElement element, proBindingBase bindingBase)
        {
            // Goes through proReadOnlyForm so a binding collection is split into its children
            // before registration.
            proReadOnlyForm.SetproBinding(element,bindingBase);
        }

        public static proBindingBase GetproBinding(System.Windows.FrameworkElement element)
        {
            return proReadOnlyForm.GetproBinding(element);
        }

        public static proBindingBase[] GetBindingsByElement(System.Windows.UIElement element)
        {
            return proFormBase.GetBindingsByElement(element);
        }
    }
}
