/*
 * Combines child values through a proBooleansMultiConverter and exposes that converter's operator
 * and default value as its own properties. Its default element property path is Visibility.
 */
namespace Prometheus.Binding.ReadOnly
{
    public class proBooleansBinding : proMultiBinding
    {
        public proBooleansBinding()
            : this(null)
        {

        }

        public proBooleansBinding(string elementPropertyPath)
            : base(elementPropertyPath)
        {
            // Assigned here so the Operator and DefaultValue accessors, which cast
            // base.MultiConverter, have a converter to forward to. Replacing it with another
            // converter type makes that cast fail.
            base.MultiConverter = new proBooleansMultiConverter();

        }


        protected proBooleansMultiConverter MultiConverter
        {
            get { return (proBooleansMultiConverter)base.MultiConverter; }
        }

        public proBooleanOperatorType Operator
        {
            get { return MultiConverter.OperatorType; }
            set { MultiConverter.OperatorType = value; }
        }

        public bool DefaultValue
        {
            get { return MultiConverter.DefaultValue; }
            set { MultiConverter.DefaultValue = value; }
        }

        protected override string GetDefaultElementPropertyPath(System.Windows.FrameworkElement element)
        {
            return "Visibility";
        }
    }
}
