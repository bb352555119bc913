using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartAccount.Models
{
    /// <summary>
    /// Gives a row's text its font size: the app's scaled size, smaller for long texts.
    /// </summary>
    public class TextToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double size = lang.GetFntSize;
            int length = value?.ToString().Length ?? 0;
            return length > 20 ? Math.Round(size * 20 / length) : size;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
