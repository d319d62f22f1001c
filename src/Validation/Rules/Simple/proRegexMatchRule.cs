/*
 * Fails validation when the value's string form does not match Pattern, ignoring case; null values
 * pass.
 */
using System;
using System.Text.RegularExpressions;

namespace Prometheus.Binding.Validation.Rules.Simple
{
    public class proRegexMatchRule : proValidationRuleBase
    {
        private const string BaseErrorText = "Bad format";

        public proRegexMatchRule()
        {
            ErrorText = BaseErrorText;
        }

        public String AboutFormatText
        {
            // Replaces ErrorText directly; "digits" gives "Bad format:digits", with no space after
            // the colon.
            set { ErrorText = "Bad format:" + value; }
        }

        public String Pattern { set; get; }

        public override void Validate(object value, object dataContext)
        {
            if (value == null)
                return;

            // A new Regex is built on each call, so a null or invalid Pattern throws only when a
            // non-null value is validated.
            Regex regex = new Regex(Pattern, RegexOptions.IgnoreCase);
            Boolean success = regex.IsMatch(value.ToString());
            if (!success)
                ThrowInvalid();
        }
    }
}
