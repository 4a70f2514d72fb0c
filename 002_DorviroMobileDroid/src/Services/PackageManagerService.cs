using System;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services.Platform;
using Xamarin.Essentials;

namespace Dorviro.Mobile.Droid.Services
{
    /// <summary>
    /// No other app is installed on this device, so a game is always offered through its install link.
    /// </summary>
    public class PackageManagerService : IPackageManager
    {
        public Task<bool> CheckAppInstalled(string uri)
        {
            return Task.FromResult(false);
        }

        public Task OpenApp(string uri)
        {
            return Launcher.OpenAsync(new Uri(uri));
        }
    }
}
