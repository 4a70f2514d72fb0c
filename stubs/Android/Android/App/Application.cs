// Stand-in for Android.App.Application (Mono.Android): only named by a using alias in PermissionService.
namespace Android.App
{
    public class Application : Content.Context
    {
    }
}
