/*
 * Maps a boolean to X1 when true and X2 when false, and reverses the mapping by equality.
 */
using System;
using System.Globalization;

namespace Prometheus.Binding.ReadOnly.BaseConverters
{
    public class proX1IfTrue_X2IfFalseConverter : proChainConverter
    {
        public object X1 { set; get; }
        public object X2 { set; get; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a bool; a null or non-bool input makes the cast throw.
            return ((bool)value) ? X1 : X2;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If X1 equals X2, the X1 check runs first, so true wins. A value matching neither
            // gives null.
            if (Equals(value, X1))
                return true;

            if (Equals(value, X2))
                return false;
            return null;
        }
    }
}
