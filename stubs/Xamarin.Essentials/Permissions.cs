// Stand-in for Xamarin.Essentials' Permissions: the only permission the app asks for is location, and its
// answer is $DORVIRO_PERMISSION ("Denied" or "Granted"), Granted when unset, read at each call.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        public class LocationWhenInUse
        {
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : LocationWhenInUse
        {
            return Task.FromResult(LocationStatus);
        }

        internal static PermissionStatus LocationStatus =>
            Enum.TryParse(Environment.GetEnvironmentVariable("DORVIRO_PERMISSION"), true, out PermissionStatus status)
                ? status
                : PermissionStatus.Granted;
    }
}
