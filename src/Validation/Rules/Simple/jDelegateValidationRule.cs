/*
 * A validation rule whose check is supplied by a ValidateBy event handler. The handler receives
 * the value as the first parameter and the data context as the second.
 */
using System;
using Prometheus.TypeUtility;

namespace Prometheus.Binding.Validation.Rules.Simple
{
    public class jDelegateValidationRule : proValidationRuleBase
    {
        public event EventHandler<GenericEventArgs2<object,object>> ValidateBy;
        public void InvokeValidateBy(object parameter1,object parameter2)
        {
            var handler = ValidateBy;
            // With no subscriber, validation fails with NullReferenceException instead of passing,
            // so ValidateBy must be handled before Validate runs.
            if (handler != null)
                handler(this, new GenericEventArgs2<object,object>(parameter1,parameter2));
            else
                throw new NullReferenceException("You have to handle ValidateBy event");
        }

        public override void Validate(object value, object dataContext)
        {
            InvokeValidateBy(value,dataContext);
        }
    }
}
