/*
 * Combines child rules with And or Or and fails with one message that lists the child failures.
 * Every child is run, each proValidationException it throws is collected, and a flag tracks the
 * combined outcome; other exception types pass through unhandled. When the outcome is false, a
 * non-empty ErrorText takes over through ThrowInvalid. Otherwise a header chosen by the operator
 * is joined with each collected message.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using Prometheus.Binding.Core;
using Prometheus.Binding.ReadOnly;

namespace Prometheus.Binding.Validation.Rules.Advanced
{
   [ContentProperty("Rules")]
   public class proMultiValidationRule :proValidationRuleBase
    {
       public proMultiValidationRule()
	    {
            this.Operator = proBooleanOperatorType.Or;
            ErrorText = null;
	    }
	   
        public proBooleanOperatorType Operator
        {
            get;
	        set;
        }

       public  List<IValidationRule> Rules
        {
            get
            {
                return _rules;
            }
            set { _rules = value; }
        }

       List<IValidationRule> _rules = new List<IValidationRule>();

       public override void Validate(object value, object dataContext)
       {
           var errors = new List<proValidationException>();

           // And starts true and Or starts false, so an empty Rules list passes under And but
           // fails under Or.
           var result = this.Operator == proBooleanOperatorType.And ? true : false;

           // There is no short-circuit, so every rule runs and the message can list every failure;
           // for example, Or over [fail, pass] records the first failure but still returns without
           // error.
           foreach (var rule in this.Rules)
           {
               try
               {
                   rule.Validate(value,dataContext);
                   if (this.Operator == proBooleanOperatorType.Or)
                   {
                       result = true;
                   }
               }
               catch (proValidationException err)
               {
                   errors.Add(err);
                   if (this.Operator == proBooleanOperatorType.And)
                   {
                       result = false;
                   }
               }
           }

           if (result) return;

           if (!String.IsNullOrEmpty(this.ErrorText))
           {
               ThrowInvalid();
               return;
           }

           string error = "Не выполнено ни одно из условий:";
           if (this.Operator == proBooleanOperatorType.And)
           {
               error = "Не выполнено одно из условий:";
           }

           foreach (var err in errors)
           {
               error += "\n -" + err.Message;
           }

           throw new proValidationException(InvalidResultType, error);
           
       }

    }
}
