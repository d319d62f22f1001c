/*
 * Shows a double number of seconds as text through ToHHMMSS and turns a TimeSpan back into total
 * seconds. Any other value passes through unchanged both ways.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Prometheus.TypeUtility;

namespace Prometheus.Binding.ReadOnly.BaseConverters{
	public class proSecondsToTimeSpanString : proChainConverter {
		public override object Convert( object value, Type targetType, object parameter, CultureInfo culture ) {
			if( value is double ) {
				return TimeSpan.FromSeconds( (double)value ).ToHHMMSS();
			}

			return value;
		}

		public override object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
			if( value is TimeSpan )
				return ( (TimeSpan)value ).TotalSeconds;

			return value;
		}
	}
}
