// Stand-in for Android.Support.V4.App (Xamarin.Android.Support.Compat): PermissionService imports the namespace and
// calls nothing from it; this empty type makes the namespace exist.
namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
    }
}
