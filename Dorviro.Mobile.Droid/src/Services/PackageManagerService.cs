using System.Threading.Tasks;
using Android.Content;
using Dorviro.Mobile.Core.Services.Platform;
using Uri = Android.Net.Uri;

namespace Dorviro.Mobile.Droid.Services
{
    /// <summary>
    /// A game's launch URI is opened by the installed app that handles it (a view intent on the URI); without
    /// such an app the game is not installed.
    /// </summary>
    public class PackageManagerService : IPackageManager
    {
        public Task<bool> CheckAppInstalled(string uri)
        {
            return Task.FromResult(ViewIntent(uri).ResolveActivity(Xamarin.Forms.Forms.Context.PackageManager) != null);
        }

        public Task OpenApp(string uri)
        {
            Xamarin.Forms.Forms.Context.StartActivity(ViewIntent(uri));
            return Task.CompletedTask;
        }

        private static Intent ViewIntent(string uri)
        {
            return new Intent(Intent.ActionView, Uri.Parse(uri));
        }
    }
}
