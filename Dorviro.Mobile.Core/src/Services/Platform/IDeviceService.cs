namespace Dorviro.Mobile.Core.Services.Platform
{
    public interface IDeviceService
    {
        /// <summary>
        /// The Android implementation returns the Xamarin.Essentials current app version.
        /// </summary>
        string GetVersion();
    }
}
