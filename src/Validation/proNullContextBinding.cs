/*
 * Validation binding that never reads from or writes to a data context. It keeps only the group
 * refresh and the error evaluation of proValidationBinding. The value-transfer and context hooks
 * are emptied, and a data-context PropertyChanged reaching this class throws.
 */
using System;
using System.ComponentModel;
using System.Windows.Markup;

namespace Prometheus.Binding.Validation
{
    [ContentProperty("ValidationRules")]
    public class proNullContextBinding : proValidationBinding
    {
        public proNullContextBinding(string elementPropertyPath) : this(elementPropertyPath, null)
        {
        }

        public proNullContextBinding() : this(string.Empty, string.Empty)
        {
        }

        public proNullContextBinding(string elementPropertyPath, string dataContextPropertyPath) :
            base(elementPropertyPath, dataContextPropertyPath)
        {
            // With NotifyOnIDataErrorException off, ProcessErrors never calls
            // IDataError.CheckError, so errors come only from LastError and the ValidationRules.
            NotifyOnIDataErrorException = false;
            NotifyOnSetterException = false;
            NotifyOnSetterValidationException = false;
        }

        /// <summary>
        /// No conversion or setter runs here, so ToDataProcessed is never raised and LastError is
        /// not reset.
        /// </summary>
        protected override void ToData()
        {
            ProcessGroupUpdate();
            ProcessErrors();
        }

        protected override void SetValueToData(object convertedValue)
        {
        }

        protected override void CurrentDataContextChanged(object oldDataContext)
        {
        }

        protected override void dataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            throw new InvalidOperationException("Fatal error, please look for source comments");
        }

        protected override void FromData()
        {
        }
    }
}
