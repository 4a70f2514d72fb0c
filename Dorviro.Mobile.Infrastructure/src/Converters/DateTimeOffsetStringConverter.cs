using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.Converters
{
    /// <summary>
    /// Text to date and back; dates are written month first (MM/dd/yyyy), the app's default date
    /// format. Text that is no date gives null, so the control keeps its date.
    /// </summary>
    public class DateTimeOffsetStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DateTimeOffset.TryParse(value as string, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var date) ? date : (object)null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateTimeOffset)value).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        }
    }
}
