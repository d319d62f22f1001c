/*
 * Registers bindings on elements and finds the binding registered for an element. A
 * proBindingCollection is unpacked so each child binding is registered on the same element.
 */
using System;
using System.Linq;
using System.Windows;
using Prometheus.Binding.Core;

namespace Prometheus.Binding.ReadOnly
{
    public class proReadOnlyForm : proFormBase
    {
        internal static void SetproBinding(FrameworkElement element, proBindingBase bindingBase)
        {
            if (bindingBase is proBindingCollection)
            {
                var bindingCollection = ((proBindingCollection)bindingBase);
                foreach (var binding in bindingCollection.Bindings)
                {
                    // Only one level of nesting is allowed. A nested collection throws when
                    // reached, and siblings before it remain registered.
                    if (binding is proBindingCollection)
                        throw new InvalidOperationException("proBindingCollection can not contain another collection of type jBindingBase");
                    proFormBase.SetproBinding(element, binding);
                }
            }
            else
            {
                proFormBase.SetproBinding(element, bindingBase);
            }
        }

        internal static proBindingBase GetproBinding(FrameworkElement element)
        {
            // BoundControls is searched by value, so the first binding found for the element is
            // returned. With no match, the Key of the default pair is returned, which is null for
            // a reference key.
            return proBindingBase.BoundControls.FirstOrDefault(b => b.Value == element).Key;
        }
    }
}
