using Dorviro.Mobile.Core.Services.Platform;

namespace Dorviro.Mobile.Droid.Services
{
    /// <summary>
    /// The view models take it but call nothing on it; they read the position through Xamarin.Essentials.
    /// </summary>
    public class LocationService : ILocationService
    {
    }
}
