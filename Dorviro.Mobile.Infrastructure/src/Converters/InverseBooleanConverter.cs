using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.Converters
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not true, null included, converts to true.
            return !(value is bool flag && flag);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The same inversion both ways, so bool values round-trip.
            return !(value is bool flag && flag);
        }
    }
}
