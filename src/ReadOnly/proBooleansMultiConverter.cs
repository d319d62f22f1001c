/*
 * Combines an array of values into one bool with the chosen operator. Each element counts as true
 * only if it is a bool that is true, so null, strings and other types count as false. An empty
 * array, or an operator other than And or Or, yields DefaultValue. For example, {true, "x", true}
 * gives false with And and true with Or. A null array makes Select throw ArgumentNullException,
 * which the InvalidCastException handler does not catch.
 */
using System.Linq;

namespace Prometheus.Binding.ReadOnly
{
    /// <summary>
    /// Multi converter that performs boolean operation by given operator set and default value.
    /// Any boolean value is converted to bool
    /// </summary>
    public class proBooleansMultiConverter : IMultiConverter
    {
        public proBooleanOperatorType OperatorType { get; set; }
        public bool DefaultValue { get; set; }

        public object Convert(object[] values)
        {

            bool[] convertedValues;
            try
            {
                convertedValues = values.Select(v => v is bool && (bool) v).ToArray();
            }
            catch (System.InvalidCastException)
            {
                return DefaultValue;
            }
            bool res = DefaultValue;

            switch (OperatorType)
            {
                case (proBooleanOperatorType.And):
                    if (!convertedValues.Any())
                        return DefaultValue;
                    res = true;
                    foreach (var cv in convertedValues)
                    {
                        // Once res is false it stays false, so And is true only when every element
                        // is true.
                        res = !res ? false : cv;
                    }
                    break;

                case (proBooleanOperatorType.Or):
                    if (!convertedValues.Any())
                        return DefaultValue;
                    res = false;
                    foreach (var cv in convertedValues)
                    {
                        // Once res is true it stays true, so Or is true when any element is true.
                        res = res ? true : cv;
                    }
                    break;
            }
            return res;
        }
    }
}
