// Stand-in for Android.OS.Build and BuildVersionCodes (Mono.Android): this stand-in device runs Android 6.0 (API 23),
// the first version with runtime permissions.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        M = 23
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
        }
    }
}
