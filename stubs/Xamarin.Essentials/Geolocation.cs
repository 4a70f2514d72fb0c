// Stand-in for Xamarin.Essentials' Geolocation: the device position is $DORVIRO_LOCATION ("lat,lng"), read at
// each call. Unset means no fix (null, as a device without one answers); without the location permission the
// calls throw, as on a device.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Medium,
        High
    }

    public class GeolocationRequest
    {
        /// <summary>
        /// The stand-in's fix is at hand at once, so accuracy and timeout change nothing.
        /// </summary>
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public static class Geolocation
    {
        public static async Task<Location> GetLastKnownLocationAsync()
        {
            return CurrentLocation();
        }

        public static async Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            return CurrentLocation();
        }

        private static Location CurrentLocation()
        {
            if (Permissions.LocationStatus != PermissionStatus.Granted)
                throw new UnauthorizedAccessException("Location permission was not granted.");

            var value = Environment.GetEnvironmentVariable("DORVIRO_LOCATION");
            if (string.IsNullOrWhiteSpace(value))
                return null;

            var parts = value.Split(',');
            return new Location(
                double.Parse(parts[0], CultureInfo.InvariantCulture),
                double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }
}
