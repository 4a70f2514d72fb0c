// Stand-in for Xamarin.Forms.Platform.Android's TimePickerRenderer: a TimePicker shown in an EditText holding the
// time in the picker's format.
using System;
using System.ComponentModel;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class TimePickerRenderer : ViewRenderer<TimePicker, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    // Tapping the field opens no TimePickerDialog here, unlike Xamarin.Forms; the
                    // text is set only from Time and Format.
                    SetNativeControl(new EditText(Context));
                }

                Control.Text = DateTime.Today.Add(e.NewElement.Time).ToString(e.NewElement.Format);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == TimePicker.TimeProperty.PropertyName || e.PropertyName == TimePicker.FormatProperty.PropertyName)
            {
                Control.Text = DateTime.Today.Add(Element.Time).ToString(Element.Format);
            }
        }
    }
}
