// Stand-in for Xamarin.Forms.Platform.Android's DatePickerRenderer: a DatePicker shown in an EditText holding the
// date in the picker's format.
using System.ComponentModel;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    // Only the text is set here; tapping the field opens no DatePickerDialog,
                    // unlike Xamarin.Forms, whose renderer shows one on click.
                    SetNativeControl(new EditText(Context));
                }

                Control.Text = e.NewElement.Date.ToString(e.NewElement.Format);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == DatePicker.DateProperty.PropertyName || e.PropertyName == DatePicker.FormatProperty.PropertyName)
            {
                Control.Text = Element.Date.ToString(Element.Format);
            }
        }
    }
}
