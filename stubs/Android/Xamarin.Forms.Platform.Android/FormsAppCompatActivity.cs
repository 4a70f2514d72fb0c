// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: the activity MainActivity derives from;
// LoadApplication puts the Forms application on this stand-in device's screen.
using Android.App;
using Dorviro.Host;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            HeadlessPlatform.LoadApplication(application);
        }
    }
}
