/*
 * Converts between bool and WPF Visibility for bindings. The converter parameter picks a mode that
 * decides which bool value shows the element and whether the other value hides or collapses it.
 * GetMode resolves that parameter, accepting the enum itself or its name in any letter case, and
 * defaults to FalseCollapsed when the parameter is null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obrotro.GroupPolicy.Gui.Views
{
    /// <summary>
    /// False modes show the element on true and hide or collapse it on false. True modes do the
    /// reverse.
    /// </summary>
    public enum BooleanToVisibilityConverterMode
    {
        FalseCollapsed,

        FalseHidden,

        TrueCollapsed,

        TrueHidden
    }

    [ValueConversion(typeof(bool), typeof(Visibility), ParameterType = typeof(BooleanToVisibilityConverterMode))]
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "Prefer the Ex suffix over more verbose alternatives.")]
    public class BooleanToVisibilityConverterEx: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is not a bool, including null.
            var boolValue = (bool)value;
            BooleanToVisibilityConverterMode mode = GetMode(parameter);
            switch (mode)
            {
                case BooleanToVisibilityConverterMode.FalseHidden:
                    return boolValue ? Visibility.Visible : Visibility.Hidden;

                case BooleanToVisibilityConverterMode.TrueCollapsed:
                    return boolValue ? Visibility.Collapsed : Visibility.Visible;

                case BooleanToVisibilityConverterMode.TrueHidden:
                    return boolValue ? Visibility.Hidden : Visibility.Visible;

                // Undefined enum values fall through to this default as well.
                case BooleanToVisibilityConverterMode.FalseCollapsed:
                default:
                    return boolValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibilityValue = (Visibility)value;
            BooleanToVisibilityConverterMode mode = GetMode(parameter);
            switch (mode)
            {
                case BooleanToVisibilityConverterMode.TrueCollapsed:
                case BooleanToVisibilityConverterMode.TrueHidden:
                    // Any non-Visible value, Hidden or Collapsed, maps back to true in the True
                    // modes, so Collapsed with TrueHidden gives true.
                    return !(visibilityValue == Visibility.Visible);

                case BooleanToVisibilityConverterMode.FalseCollapsed:
                case BooleanToVisibilityConverterMode.FalseHidden:
                default:
                    return visibilityValue == Visibility.Visible;
            }
        }

        private static BooleanToVisibilityConverterMode GetMode(object parameter)
        {
            if (parameter == null)
            {
                return BooleanToVisibilityConverterMode.FalseCollapsed;
            }

            if (parameter is BooleanToVisibilityConverterMode)
            {
                return (BooleanToVisibilityConverterMode)parameter;
            }

            // Parsing ignores case, so a XAML parameter such as "truehidden" works, while an
            // unknown name makes Enum.Parse throw.
            string parameterString = parameter.ToString();
            return (BooleanToVisibilityConverterMode)Enum.Parse(typeof(BooleanToVisibilityConverterMode), parameterString, true);
        }
    }
}
