using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obrotro.Presentation.Controls
{
	/// <summary>
	/// IValueConverter applying a base and multiplier to Int input values.
	/// </summary>
	[ValueConversion(typeof(int), typeof(double))]
	public sealed class IndentConverter : IValueConverter
	{
		/// <summary>
		/// The amount by which an item is indented for each level it is moved away from the root.
		/// </summary>
		/// <remarks>
		/// The indent multiplier, which generally maps to a <see cref="double"/>.
		/// </remarks>
		public int Multiplier { get; set; }

		/// <summary>
		/// The minimum level of indentation for any item.
		/// </summary>
		/// <remarks>
		/// The indent base, which generally maps to a <see cref="double"/>.
		/// </remarks>
		public int Base { get; set; }

		/// <summary>
		/// Creates a new instance of this converter.
		/// </summary>
		public IndentConverter()
			: base()
		{
			// With both at 0 every level maps to 0, so an indent appears only when Base or
			// Multiplier is set.
			Base = 0;
			Multiplier = 0;
		}

		/// <summary>
		/// Converts an Int value to a Double value.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="targetType">The Type of the target.</param>
		/// <param name="parameter">The converter parameter to apply.</param>
		/// <param name="culture">The current culture.</param>
		/// <returns>The converted value.</returns>
		public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			int inValue;
			if (value is Int32)
			{
				inValue = (Int32)value;
			}
			else
			{
				// Only a boxed Int32 is accepted; a long, double or string depth throws rather
				// than being converted.
				throw new ArgumentException(Properties.Resources.ConverterInputTypeInvalid(typeof(Int32).FullName), "value");
			}

			if (targetType == null)
			{
				throw new ArgumentNullException("targetType");
			}

			// Only a Double target is accepted, so binding to a Thickness or GridLength throws.
			if (targetType != typeof(Double))
			{
				throw new ArgumentException(Properties.Resources.ConverterTargetTypeInvalid(typeof(Double).FullName), "targetType");
			}

			// Base 4, Multiplier 16, level 2 gives 4 + 2 × 16 = 36. The sum is computed in double and
			// boxed as double to match the target.
			return (double)Base + ((double)inValue * Multiplier);
		}

		/// <summary>
		/// This method simply returns DependencyProperty.UnsetValue as the logic is not intended to roundtrip:
		///  - ConvertBack is not expected to be called as the property is configured as OneWay.
		///  - ConvertBack cannot reasonably be expected to return a sensible value in any event.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>DependencyProperty.UnsetValue.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
