/*
 * Two placement choices, Suffix and Prefix, for added text.
 */
using System.Windows.Controls;

namespace Prometheus.Binding.ReadOnly.BaseConverters
{
    public enum AddTextMode
    {
        Suffix,Prefix
    }
}
