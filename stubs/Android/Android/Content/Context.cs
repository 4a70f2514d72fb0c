// Stand-in for Android.Content.Context (Mono.Android): what renderers and native views are created with; its
// package manager knows the apps installed on this stand-in device, and starting one writes a line on the
// device's console.
using System;
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        private static readonly PackageManager s_packageManager = new PackageManager();

        /// <summary>
        /// The app StartActivity last started on this stand-in device, or null.
        /// </summary>
        public static ComponentName LastStartedActivity { get; private set; }

        public PackageManager PackageManager => s_packageManager;

        /// <summary>
        /// Starts the installed app that handles the intent, or throws when no app does, as Android does.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            LastStartedActivity = intent.ResolveActivity(PackageManager)
                ?? throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Console.WriteLine($"(device) started {LastStartedActivity.PackageName} for {intent.Data}");
        }
    }
}
