// Stand-in for Xamarin.Essentials' VersionTracking: the app version is $DORVIRO_APP_VERSION or "1.0.0"; the
// versions that have run are remembered in the preferences file, and the first use in a process tracks this start.
using System;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";

        static VersionTracking()
        {
            var versions = Preferences.Get(VersionsKey, string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            IsFirstLaunchForCurrentVersion = !versions.Contains(CurrentVersion);
            if (IsFirstLaunchForCurrentVersion)
                Preferences.Set(VersionsKey, string.Join(";", versions.Concat(new[] { CurrentVersion })));
        }

        public static string CurrentVersion => Environment.GetEnvironmentVariable("DORVIRO_APP_VERSION") ?? "1.0.0";

        public static bool IsFirstLaunchForCurrentVersion { get; }
    }
}
