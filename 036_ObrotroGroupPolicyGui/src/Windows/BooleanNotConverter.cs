/*
 * Negates a boolean for WPF bindings in both directions, so one flag can drive a control's
 * opposite state.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Obrotro.Windows.Controls
{
    /// <summary>Binds a boolean to its negation, both ways.</summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public sealed class BooleanNotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-boolean value counts as false, so it converts to true.
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }
}
