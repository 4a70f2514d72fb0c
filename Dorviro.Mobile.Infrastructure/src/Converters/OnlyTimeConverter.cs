using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.Converters
{
    /// <summary>
    /// Time of day as hours and minutes, e.g. 09:30; no time gives an empty text.
    /// </summary>
    public class OnlyTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TimeSpan time ? time.ToString(@"hh\:mm", culture) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
