// Stand-in for Xamarin.Forms.Platform.Android's EditorRenderer: an Editor shown in an EditText that holds its text.
using System.ComponentModel;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class EditorRenderer : ViewRenderer<Editor, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new EditText(Context));
                }

                Control.Text = e.NewElement.Text ?? string.Empty;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Editor.TextProperty.PropertyName)
            {
                Control.Text = Element.Text ?? string.Empty;
            }
        }
    }
}
