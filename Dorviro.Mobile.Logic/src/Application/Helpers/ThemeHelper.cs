/*
 * Switches between the light and dark resource sets. It clears the app's merged dictionaries, adds
 * those of a new LightTheme or DarkTheme, and copies the theme's own keys into the app resources.
 */
using Dorviro.Mobile.Logic.Themes;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Helpers
{
    public static class ThemeHelper
    {
        /// <summary>
        /// Set in lowercase after each change, and read by Resources to skip custom colours under
        /// "dark".
        /// </summary>
        public static string CurrentTheme = "light";

        public static void ChangeTheme(string theme)
        {

            // This check is case-sensitive and runs before lowercasing, so passing "Dark" while
            // "dark" is current rebuilds the resources.
            if (theme == CurrentTheme)
                return;

            Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Clear();
            var resourceDictionary = Xamarin.Forms.Application.Current.Resources;

            ResourceDictionary sharedStyles = null;
            switch (theme.ToLowerInvariant())
            {
                case "light":
                    sharedStyles = new LightTheme();
                    break;
                case "dark":
                    sharedStyles = new DarkTheme();
                    break;
                // An unknown name loads the light theme, yet CurrentTheme then holds that unknown
                // name.
                default:
                    sharedStyles = new LightTheme();
                    break;
            }

            foreach (var resource in sharedStyles.MergedDictionaries)
            {
                resourceDictionary.MergedDictionaries.Add(resource);
            }
            
            // Each key the theme defines overwrites the same key in the app resources, including
            // colours set earlier through Resources.SetResourceValue.
            ManuallyCopyThemes(sharedStyles, resourceDictionary);

            CurrentTheme = theme.ToLowerInvariant();
        }

        private static void ManuallyCopyThemes(ResourceDictionary fromResource, ResourceDictionary toResource)
        {
            foreach (var key in fromResource.Keys)
            {
                toResource[key] = fromResource[key];
            }
        }
    }
}
