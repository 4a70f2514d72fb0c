// Stand-in for Android.Widget.EditText (Mono.Android): an editable text field.
using Android.Content;

namespace Android.Widget
{
    public class EditText : Views.View
    {
        public EditText(Context context)
            : base(context)
        {
        }

        public string Text { get; set; } = string.Empty;
    }
}
