/*
 * Base for converters that can wrap another converter, set as XAML content through
 * ContentProperty. On Convert, the inner converter runs first and this one runs on its result.
 * ConvertBack reverses that order: for A wrapping B, Convert runs B then A, and ConvertBack runs A
 * then B.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Markup;

namespace Prometheus.Binding.ReadOnly.BaseConverters {
	/// <summary>
	/// Use this class as baseclass for converters
	/// </summary>
	[ContentProperty("Converter")]
	public abstract class proChainConverter : IValueConverter {
		public IValueConverter Converter { get; set; }

		object IValueConverter.Convert( object value, Type targetType, object parameter, CultureInfo culture ) {
			if( Converter != null )
				value = Converter.Convert(value, ThisType ?? targetType, parameter, culture);

			return Convert( value, targetType, parameter, culture );
		}

		public abstract object Convert( object value, Type targetType, object parameter, CultureInfo culture );

		object IValueConverter.ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
			if( Converter == null )
				return ConvertBack( value, targetType, parameter, culture );

			// Only an inner proChainConverter can name an intermediate type; any other inner
			// converter leaves this as null, and the call falls back to targetType.
			Type backType = null;
			if( Converter is proChainConverter )
				backType = ( (proChainConverter)Converter ).ThisType;

			object convertedValue = ConvertBack( value, backType ?? targetType, parameter, culture );

			return Converter.ConvertBack( convertedValue, targetType, parameter, culture );
		}

		public virtual Type ThisType { get { return null; } }
		public abstract object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture );
	}
}
