/*
 * Restyles every Xamarin.Forms TimePicker on Android the same way as the date picker. Vertical
 * padding is set to 5 with the sides kept, and the background becomes a rectangle outline stroked
 * in a fixed colour.
 */
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using View = Android.Views.View;
using Dorviro.Mobile.Droid.Renderers;

[assembly: ExportRenderer(typeof(TimePicker), typeof(CustomTimePickerRenderer))]
namespace Dorviro.Mobile.Droid.Renderers
{
    public class CustomTimePickerRenderer : TimePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetPadding(Control.PaddingLeft, 5, Control.PaddingRight, 5);

                var outline = new ShapeDrawable(new RectShape());
                outline.Paint.Color = Color.FromHex("#c0c0c0").ToAndroid();
                outline.Paint.SetStyle(Android.Graphics.Paint.Style.Stroke);

                // Replaces the background from the base renderer, so the outline is the only
                // background drawn.
                Control.SetBackground(outline);
            }
        }
    }
}
