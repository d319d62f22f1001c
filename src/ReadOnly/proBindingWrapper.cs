/*
 * Wraps one binding; the ContentProperty attribute lets XAML child content set it.
 */
using System.Windows.Markup;
using Prometheus.Binding.Core;

namespace Prometheus.Binding.ReadOnly
{
    [ContentProperty("Binding")]
    public sealed class proBindingWrapper 
    {
        public proBindingWrapper()
        {
        }

        public proBindingBase Binding { get; set; }
    }
}
