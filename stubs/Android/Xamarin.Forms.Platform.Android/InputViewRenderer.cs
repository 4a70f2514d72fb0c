// Stand-in for what Xamarin.Forms.Platform.Android's EntryRenderer and EditorRenderer share: the text input shown in
// an EditText that holds its text.
using System.ComponentModel;
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class InputViewRenderer<TView> : ViewRenderer<TView, EditText> where TView : InputView
    {
        protected InputViewRenderer(Context context)
            : base(context)
        {
        }

        protected InputViewRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new EditText(Context));
                }

                // Text flows only from the element to the EditText here; Xamarin.Forms also writes
                // what the user types back to the element's Text.
                Control.Text = e.NewElement.Text ?? string.Empty;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == InputView.TextProperty.PropertyName)
            {
                Control.Text = Element.Text ?? string.Empty;
            }
        }
    }
}
