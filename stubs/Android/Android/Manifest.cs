// Stand-in for Android.Manifest (Mono.Android): the runtime permission names PermissionService asks for.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string AccessWifiState = "android.permission.ACCESS_WIFI_STATE";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
