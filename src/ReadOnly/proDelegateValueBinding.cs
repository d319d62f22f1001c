/*
 * A read-only binding whose value comes from a ProvideValue event handler, not a source. The
 * handler fills the event argument's Parameter, which is then passed through Convert.
 */
using System;
using System.Windows;
using Prometheus.TypeUtility;

namespace Prometheus.Binding.ReadOnly
{
    public class proDelegateValueBinding : proReadOnlyBinding
    {

        public override object GetValueForTarget()
        {
            return Convert(InvokeProvideValue());
        }

        public event EventHandler<GenericEventArgs<object>> ProvideValue;
        public object InvokeProvideValue()
        {
            var handler = ProvideValue;
            if (handler != null)
            {
                var e = new GenericEventArgs<object>();
                handler(this, e);
                // All subscribers share one args instance, so a later handler can overwrite
                // Parameter. With no subscriber the result is null.
                return e.Parameter;
            }
            else
                return null;
        }

    }
}
