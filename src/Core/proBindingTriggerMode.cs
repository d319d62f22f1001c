/*
 * Lists four binding trigger modes; no behavior lives here.
 */
using System.Windows.Controls;

namespace Prometheus.Binding.Core
{
    public enum proBindingTriggerMode
    {
        Default,
        OnKeyUpAndLostFocus,
        OnFocusChanged,
        OnUpdateCall
    }
}
