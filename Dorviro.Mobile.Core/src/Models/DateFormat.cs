namespace Dorviro.Mobile.Core.Models
{
    /// <summary>
    /// Values of GeneralSettings.DateFormat.
    /// </summary>
    public static class DateFormat
    {
        public const int US = 0;
        public const int UK = 1;
        public const int SO = 2;
    }
}
