using Android.OS;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Droid.Services;
using Dorviro.Mobile.Logic;
using Dorviro.Mobile.Remote.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Permission = Android.Content.PM.Permission;

namespace Dorviro.Mobile.Droid.Views
{
    /// <summary>
    /// What Android starts: the platform services are registered before the App is created, because its
    /// constructor sets up the parts that use them.
    /// </summary>
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);

            Bootstrap.RegisterSingleton<IConfigurationService>(resolver => new ConfigurationService());
            Bootstrap.RegisterSingleton<IDeviceService>(resolver => new DeviceService());
            Bootstrap.RegisterSingleton<ILocationService>(resolver => new LocationService());
            Bootstrap.RegisterSingleton<IFileSystem>(resolver => new FileSystemService());
            Bootstrap.RegisterSingleton<IPackageManager>(resolver => new PackageManagerService());
            Bootstrap.RegisterSingleton<IPermissionService>(resolver => new PermissionService());
            Bootstrap.RegisterSingleton<IDownloadService>(resolver => new AndroidDownloader());

            LoadApplication(new App());
        }

        /// <summary>
        /// PermissionService waits for this answer to complete its request.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            PermissionService.OnRequestPermissionsResult(requestCode, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
