// Stand-in for Xamarin.Essentials' AppInfo, DeviceInfo and DeviceDisplay: this device is the host machine,
// which has no system theme and whose screen is that of a 2560x1600 tablet at density 2.
using System;

namespace Xamarin.Essentials
{
    public enum AppTheme
    {
        Unspecified
    }

    public static class AppInfo
    {
        public static AppTheme RequestedTheme => AppTheme.Unspecified;
    }

    public static class DeviceInfo
    {
        public static Version Version => Environment.OSVersion.Version;
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double height, double density)
        {
            Height = height;
            Density = density;
        }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1600, 2);
    }
}
