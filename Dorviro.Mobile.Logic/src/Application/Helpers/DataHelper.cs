/*
 * Parses date text into DateTime or DateTimeOffset values. When the text is null, empty or
 * unparseable, it returns the current local time instead of reporting failure.
 */
using System;

namespace Dorviro.Mobile.Logic.Application.Helpers
{
    public static class DataHelper
    {
        public static DateTime TryParse(string text)
        {
            if (String.IsNullOrEmpty(text)) return DateTime.Now;
            else if (!DateTime.TryParse(text, out DateTime result)) return DateTime.Now;
            else return result;
        }

        public static DateTimeOffset TryParseOffset(string text)
        {
            if (String.IsNullOrEmpty(text)) return DateTimeOffset.Now;
            DateTimeOffset result = DateTimeOffset.TryParse(text, out DateTimeOffset parsed) ? parsed : DateTimeOffset.Now;
            // A parse that yields the minimum value is also replaced by the current time.
            if (result == DateTimeOffset.MinValue) result = DateTimeOffset.Now;
            return result;
        }
    }
}
