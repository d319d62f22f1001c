/*
 * Accepts null, or any value whose text parses as a decimal above zero; zero is also accepted when
 * CanBeZero is set.
 */
using System;
using System.Windows.Controls;
using Prometheus.Binding.Core;

namespace Prometheus.Binding.Validation.Rules.Simple
{
   public class proIsUnsignedDecimal : proValidationRuleBase
    {
       public proIsUnsignedDecimal()
	    {
            this.CanBeZero = false;
	    }

       public bool CanBeZero
        {
            get
            {
                return _canBeZero;
            }
            set
            {
                _canBeZero = value;
                // Setting CanBeZero overwrites ErrorText, so a custom message must be assigned
                // after it.
                this.ErrorText = (value) ? "Value must not be negative" : "Value must be positive";
            }
        }

       private bool _canBeZero;

       public override void Validate(object value, object dataContext)
       {
           if (value == null)
               return;

           decimal result;
           // Parsing uses the value's ToString with current-culture rules, and unparseable text
           // such as "abc" fails.
           if (Decimal.TryParse(value.ToString(), out result))
           {
               if (result < 0)
                   ThrowInvalid();
               // For example, "0" fails with the default CanBeZero of false but passes once
               // CanBeZero is true.
               if (result == 0)
               {
                   if (!CanBeZero)
                   {
                       ThrowInvalid();
                       return;
                   }
               }
           }
           else 
           {
               ThrowInvalid();
           }
       }

       
    }
}
