using Dorviro.Mobile.Core.Services.Platform;
using Xamarin.Essentials;

namespace Dorviro.Mobile.Droid.Services
{
    public class DeviceService : IDeviceService
    {
        public string GetVersion()
        {
            // Read from Xamarin.Essentials version tracking for the installed package.
            return VersionTracking.CurrentVersion;
        }
    }
}
