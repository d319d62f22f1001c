/*
 * Formats Decimal values as currency text for the given culture and parses such text back into
 * Decimal. Any other input passes through unchanged in both directions.
 */
using System;
using System.Globalization;

namespace Prometheus.Binding.ReadOnly.BaseConverters
{
    public class proCurrencyConverter : proChainConverter
    {
        public override Type ThisType
        {
            get { return typeof(Decimal); }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Decimal)
                return ((Decimal)value).ToString("c", culture);
            else
                return value;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as String;
            Decimal result;
            // NumberStyles.Any accepts currency symbols, group separators and parentheses, so text
            // produced by Convert parses back. A null or unparsable string is returned as-is
            // instead of throwing.
            if (str != null && Decimal.TryParse(str, NumberStyles.Any, culture, out result))
                return result;
            else
                return value;
        }
    }
}
