/*
 * Applies colour and background settings to the running app by writing into
 * Application.Current.Resources and Xamarin.Essentials Preferences. SetCustomAppTheme reads
 * App.Configuration. SetCustomActivityTheme reads an ActivityType and may first download its image
 * through the synchronization service. Both skip colour changes while ThemeHelper reports "dark".
 * ThemeHelper.ChangeTheme writes theme keys into the same dictionary, so a later theme change can
 * replace colours set here.
 */
using System.Linq;
using System.Threading.Tasks;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Remote.Core.Models;
using Dorviro.Mobile.Remote.Core.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Helpers
{
    public static class Resources
    {
        /// <summary>
        /// Resolved once from the global DependencyResolver, when the class is first used.
        /// </summary>
        private static ISynchronizationService _synchronizationService = DependencyResolver.Current.Get<ISynchronizationService>();
        public static object GetResourceValue(string keyName)
        {
            // A missing key leaves value null, and null is returned.
            Xamarin.Forms.Application.Current.Resources.TryGetValue(keyName, out var value);
            return value;
        }

        public static void SetResourceValue(string keyName, object value)
        {
            // The indexer adds the key or replaces its value.
            Xamarin.Forms.Application.Current.Resources[keyName] = value;
        }
        public static void SetCustomAppTheme()
        {
            if (App.Configuration == null)
            {
                return;
            }
            // The configured background image is stored under both the general key and the app
            // key, with null stored as an empty string.
            Preferences.Set(Constants.FrameTranslucid, App.Configuration.FrameTranslucid);
            Preferences.Set(Constants.BackgroundImage, App.Configuration.BackgroundImage ?? string.Empty);
            Preferences.Set(Constants.AppBackgroundImage, App.Configuration.BackgroundImage ?? string.Empty);
            // Under the dark theme, no colour resource is changed.
            if (ThemeHelper.CurrentTheme != "dark")
            {
                if (!string.IsNullOrEmpty(App.Configuration.AccentColor))
                {
                    var color = Color.FromHex(App.Configuration.AccentColor);
                    SetResourceValue(Constants.PrimaryColor, App.Configuration.AccentColor);
                    // WithLuminosity(1) gives white whatever the hue. The gradient runs from the
                    // accent at saturation 0.3 to the accent 0.5 lighter.
                    SetResourceValue(Constants.InversePrimaryColor, color.WithLuminosity(1).ToHex());
                    SetResourceValue(Constants.GradientStartColor, color.WithSaturation(0.3).ToHex());
                    SetResourceValue(Constants.GradientEndColor, color.AddLuminosity(0.5).ToHex());
                }
                if (!string.IsNullOrEmpty(App.Configuration.BackgroundColor))
                {
                    SetResourceValue(Constants.BackgroundColor, App.Configuration.BackgroundColor);
                }
                
            }
        }



        public async static Task SetCustomActivityTheme(ActivityType activityType)
        {
            if (activityType == null)
            {
                return;
            }

            Preferences.Set(Constants.FrameTranslucid, activityType.FrameTranslucid);
            if (!string.IsNullOrEmpty(activityType.ActivityImage))
            {
                // Only the last path segment is kept, so "img/a.png" gives "a.png".
                var imageFileName = activityType.ActivityImage.Split('/').Last();
                var storedactivityimage = Preferences.Get(Constants.ActivityBackgroundImage, string.Empty);
                if (_synchronizationService.isOnline())
                {
                    // The image is downloaded only when the device is online and no image is
                    // stored or the stored file name differs. A failed download leaves the stored
                    // path unchanged.
                    if (string.IsNullOrEmpty(storedactivityimage) || storedactivityimage.Split('/').Last() != imageFileName)
                    {
                        try
                        {
                            var filepath = await _synchronizationService.DownloadImageResource(activityType.ActivityImage, imageFileName);
                            Preferences.Set(Constants.ActivityBackgroundImage, filepath);
                            storedactivityimage = filepath;
                        }
                        catch (System.Exception)
                        {
                            System.Diagnostics.Debugger.Break();
                        }

                    }
                }
                // BackgroundImage gets the activity's image value as given, not the local path,
                // and only if some local path is stored. When offline, that stored path can belong
                // to an earlier activity.
                if (!string.IsNullOrEmpty(storedactivityimage))
                {
                    Preferences.Set(Constants.BackgroundImage, activityType.ActivityImage);
                }
            }


            // Applies the same colour rules as SetCustomAppTheme, using the activity's accent and
            // background colours.
            if (ThemeHelper.CurrentTheme != "dark")
            {

                if (!string.IsNullOrEmpty(activityType.AccentColor))
                {
                    var color = Color.FromHex(activityType.AccentColor);
                    SetResourceValue(Constants.PrimaryColor, activityType.AccentColor);
                    SetResourceValue(Constants.InversePrimaryColor, color.WithLuminosity(1).ToHex());
                    SetResourceValue(Constants.GradientStartColor, color.WithSaturation(0.3).ToHex());
                    SetResourceValue(Constants.GradientEndColor, color.AddLuminosity(0.5).ToHex());
                }
                if (!string.IsNullOrEmpty(activityType.BackgroundColor))
                {
                    SetResourceValue(Constants.BackgroundColor, activityType.BackgroundColor);
                }
            }
        }

    }
}
