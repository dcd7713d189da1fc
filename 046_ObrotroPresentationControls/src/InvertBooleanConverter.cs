using System;
using System.Globalization;
using System.Windows.Data;

namespace Obrotro.Presentation.Controls
{
	/// <summary>
	/// A IValueConverter that inverts Boolean values.
	/// </summary>
	[ValueConversion(typeof(Boolean), typeof(Boolean))]
	public sealed class InvertBooleanConverter : IValueConverter
	{
		/// <summary>
		/// Converts a Boolean value to its inverse.
		/// </summary>
		/// <param name="value">The value to convert.  Must be a <see cref="System.Boolean"/>.</param>
		/// <param name="targetType">The Type of the target.  Unused.</param>
		/// <param name="parameter">The ConverterParamter.  Unused.</param>
		/// <param name="culture">The current culture.  Unused.</param>
		/// <returns>The inverse of the value.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{

			// Null maps to false rather than true, so an unset source reads as off. A value that
			// is not a bool throws InvalidCastException.
			return ((value != null) && !((bool)value));
		}

		/// <summary>
		/// Converts a Boolean value to its inverse.
		/// </summary>
		/// <param name="value">The value to convert.  Must be a <see cref="System.Boolean"/>.</param>
		/// <param name="targetType">The Type of the target.  Unused.</param>
		/// <param name="parameter">The ConverterParamter.  Unused.</param>
		/// <param name="culture">The current culture.  Unused.</param>
		/// <returns>The inverse of the value.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Same rule as Convert, so a two-way binding round-trips true and false, while null
			// comes back as false.
			return ((value != null) && !((bool)value));
		}
	}
}
