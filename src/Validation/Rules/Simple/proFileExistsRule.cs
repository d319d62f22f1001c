/*
 * Fails validation with "There is no such file" unless the value is a string naming an existing
 * file.
 */
using System;
using System.IO;

namespace Prometheus.Binding.Validation.Rules.Simple
{
    public class proFileExistsRule : proValidationRuleBase
    {
        public proFileExistsRule()
        {
            ErrorText = "There is no such file";
        }

        public override void Validate(object value, object dataContext)
        {
            // A non-string value becomes null, and File.Exists returns false for null, so such
            // values fail.
            String path = value as String;
            if (!File.Exists(path))
                ThrowInvalid();
        }
    }
}
