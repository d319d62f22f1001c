/*
 * Carries a validation message and a result type, which defaults to Error. The message is kept in
 * its own field and returned through a Message property that hides Exception.Message.
 */
using System;

namespace Prometheus.Binding.Validation.Rules
{
    public class proValidationException : Exception
    {
        private readonly String _message;
        private readonly proValidationResultType _type;

        public proValidationException(String message)
            : this(proValidationResultType.Error, message)
        {
        }

        public proValidationException(proValidationResultType type, String message)
        {
            _type = type;
            _message = message;
        }

        public proValidationResultType Type
        {
            get { return _type; }
        }

        public String Message
        {
            get { return _message; }
        }

        public override String ToString()
        {
            // Returns only the message, without the type name or stack trace.
            return Message;
        }
    }
}
