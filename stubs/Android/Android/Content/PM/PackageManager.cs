// Stand-in for Android.Content.PM.PackageManager (Mono.Android): the apps installed on this stand-in device are
// $DORVIRO_INSTALLED_APPS, read at each call: package names separated by ',', each followed by '=' and the URI
// scheme its app opens (e.g. com.dorviro.puzzle=dorviro-puzzle); none when unset.
using System;
using System.Linq;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager()
        {
        }

        /// <summary>
        /// The package of the installed app that opens a view intent's URI scheme, or null.
        /// </summary>
        internal string FindPackage(Intent intent)
        {
            var scheme = intent.Data?.Scheme;
            if (intent.Action != Intent.ActionView || string.IsNullOrEmpty(scheme))
            {
                return null;
            }

            return (Environment.GetEnvironmentVariable("DORVIRO_INSTALLED_APPS") ?? string.Empty)
                .Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(app => app.Split('=', 2))
                .Where(app => app.Length == 2 && string.Equals(app[1].Trim(), scheme, StringComparison.OrdinalIgnoreCase))
                .Select(app => app[0].Trim())
                .FirstOrDefault();
        }
    }
}
