/*
 * Maps bool to Visibility for WPF bindings: true becomes Visible, and false or a non-bool value
 * becomes Collapsed. A bool parameter of true swaps both results, and ConvertBack applies the same
 * mapping in reverse.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Converts a true value into <see cref="System.Windows.Visibility.Visible"/>, and a false value into <see cref="Visibility"/>.Collapsed.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool reverse = false;

            // Non-bool parameters, including null or the string "True" written in XAML, leave
            // reverse false.
            if (parameter is bool)
            {
                reverse = (bool)parameter;
            }

            Visibility trueValue = reverse ? Visibility.Collapsed : Visibility.Visible;
            Visibility falseValue = reverse ? Visibility.Visible : Visibility.Collapsed;

            if (value is bool)
            {
                return (bool)value ? trueValue : falseValue;
            }

            return falseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool reverse = false;

            if (parameter is bool)
            {
                reverse = (bool)parameter;
            }

            if (value is Visibility)
            {
                Visibility visibility = (Visibility)value;
                // Visible yields true and Hidden or Collapsed yield false, inverted when reverse
                // is set; a non-Visibility value yields reverse itself.
                return (visibility == Visibility.Visible ? !reverse : reverse);
            }

            return reverse;
        }
    }
}
