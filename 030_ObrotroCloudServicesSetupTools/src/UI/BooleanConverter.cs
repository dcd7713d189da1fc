/*
 * Maps a boolean to one of two configurable values for WPF bindings and back; the sealed subclass
 * fixes that value type to Visibility.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obrotro.CloudServices.SetupTools.UI
{
    public class BooleanConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }
        public T FalseValue { get; set; }

        public BooleanConverter() { }
        public BooleanConverter(T trueValue, T falseValue)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        /// <summary>
        /// Null, non-bool input or false all yield FalseValue.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameters, System.Globalization.CultureInfo culture)
            => value is bool && (bool)value ? TrueValue : FalseValue;

        /// <summary>
        /// True only for a T equal to TrueValue under default equality; anything else, null
        /// included, gives false.
        /// </summary>
        public virtual object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => value is T && EqualityComparer<T>.Default.Equals((T)value, TrueValue);
    }

    public sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        public BooleanToVisibilityConverter() { }
    }
}
