/*
 * Holds child bindings as XAML content. proReadOnlyForm.SetproBinding registers each child
 * separately, and the collection's own FromData and ToData throw InvalidOperationException.
 */
using System;
using System.Windows.Markup;
using Prometheus.Binding.ReadOnly;

namespace Prometheus.Binding.Core
{
    [ContentProperty("BindingWrappers")]
    public class proBindingCollection : proMultiBinding
    {
        protected override void FromData()
        {
            throw new InvalidOperationException();
        }

        protected override void ToData()
        {
            throw new InvalidOperationException();
        }
    }
}
