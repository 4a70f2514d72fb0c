// Stand-in for Xamarin.Forms.Platform.Android's Forms class: Init starts the headless Forms platform of this
// stand-in device; Context is the activity that called it.
using Android.Content;
using Android.OS;
using Dorviro.Host;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            HeadlessPlatform.Init();
        }
    }
}
