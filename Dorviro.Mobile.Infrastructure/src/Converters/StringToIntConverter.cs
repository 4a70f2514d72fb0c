using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.Converters
{
    /// <summary>
    /// Text to whole number and back. Text that is no number gives null, so the control keeps its
    /// value.
    /// </summary>
    public class StringToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return int.TryParse(value as string, NumberStyles.Integer, culture, out var number) ? number : (object)null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value, culture);
        }
    }
}
