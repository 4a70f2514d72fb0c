using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.Converters
{
    /// <summary>
    /// Availability to image opacity: an unavailable item's image is dimmed to 0.2.
    /// </summary>
    public class DisabledImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool available && available ? 1d : 0.2d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
