// Stand-in for Xamarin.Forms.Platform.Android's EntryRenderer: an Entry shown in an EditText that holds its text.
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public class EntryRenderer : InputViewRenderer<Entry>
    {
        public EntryRenderer(Context context)
            : base(context)
        {
        }
    }
}
