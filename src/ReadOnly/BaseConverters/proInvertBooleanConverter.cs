using System;
using System.Globalization;

namespace Prometheus.Binding.ReadOnly.BaseConverters
{
    /// <summary>
    /// Invert boolean value, both on converting and back converting
    /// </summary>
    public class proInvertBooleanConverter : proChainConverter
    { 
        /// <summary>
        /// A null or non-bool value throws; there is no fallback value.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
