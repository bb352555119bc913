/*
 * Binding converter that yields true when the value is null or its ToString is empty, and false
 * otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartAccount.Behavior
{
    /// <summary>
    /// True when the bound value is null or empty.
    /// </summary>
    public class IsItemNull : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null || string.IsNullOrEmpty(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a binding that writes back throws.
            throw new NotImplementedException();
        }
    }
}
