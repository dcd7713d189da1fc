/*
 * Converts a string into a Visibility for one-way bindings. Null and empty strings give Collapsed,
 * and any other string gives Visible.
 */
namespace Obrotro.Presentation.Controls
{
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;
  using Obrotro.Presentation.Properties;

  [ValueConversion(typeof(string), typeof(Visibility))]
  public sealed class TextVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var stringValue = value as string;

      // Null is accepted as "no text", but a non-null value of another type throws rather than
      // being treated as empty.
      if (value != null && stringValue == null)
      {
        throw new ArgumentException(Resources.ConverterInputTypeInvalid(typeof(string).FullName), nameof(value));
      }

      return string.IsNullOrEmpty(stringValue) ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The conversion cannot be reversed, so UnsetValue tells the binding that no value is
      // produced.
      return DependencyProperty.UnsetValue;
    }
  }
}
