/*
 * Shows a DiscreteSlider as an Android SeekBar whose progress is counted from the element's
 * Minimum. User moves write Minimum plus progress back to the element and call SendValue. Changes
 * to the element's Value move the bar with the handler detached, so the value is not echoed back.
 * On every draw the accent tints are reapplied and a tick is painted for each whole step.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using Dorviro.Mobile.Droid.Renderers;

[assembly: ExportRenderer(typeof(DiscreteSlider), typeof(DiscreteSliderRenderer))]
namespace Dorviro.Mobile.Droid.Renderers
{
    public class DiscreteSliderRenderer : ViewRenderer<DiscreteSlider, SeekBar>
    {
        private SeekBar Slider;

        public Canvas Canvas { get; set; }

        public DiscreteSliderRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DiscreteSlider> e)
        {
            // Any exception while building the control is caught and ignored.
            try
            {
                base.OnElementChanged(e);
                if (Control == null)
                {
                    // Max is the range width, e.g. Minimum 1 and Maximum 5 gives Max 4, and
                    // Progress is Element.Value less the Minimum.
                    Slider = new SeekBar(Context)
                    {
                        Max = Element.Maximum - Element.Minimum,
                        Progress = Element.Value - Element.Minimum
                    };
                    Slider.ProgressChanged += SliderOnProgressChanged;


                    SetNativeControl(Slider);
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                if (Control == null) return;
                // Detaching first keeps this programmatic move from running
                // SliderOnProgressChanged and writing Value back to the element.
                Slider.ProgressChanged -= SliderOnProgressChanged;
                Slider.Progress = Element.Value - Element.Minimum;
                Slider.ProgressChanged += SliderOnProgressChanged;
            }
        }

        private void SliderOnProgressChanged(object sender, SeekBar.ProgressChangedEventArgs progressChangedEventArgs)
        {
            var progress = (sender as SeekBar)?.Progress;
            // The value is Minimum plus progress, e.g. Minimum 1 and progress 3 gives Value 4.
            Element.Value = Element.Minimum + progress.Value;
            Element?.SendValue();
        }

        protected override bool DrawChild(Canvas canvas, Android.Views.View child, long drawingTime)
        {
            Paint paint = new Paint
            {
                AntiAlias = true,
                StrokeWidth = Element.TickWidth
            };
            paint.SetStyle(Paint.Style.Stroke);
            paint.Color = Color.Gray;
            // Tints come from the AccentColor preference, or a fixed default when none is stored.
            // They are reapplied on each draw, so a changed preference shows at the next redraw.
            Slider.ProgressBackgroundTintList = ColorStateList.ValueOf(
                Color.ParseColor(Xamarin.Essentials.Preferences.Get("AccentColor", "#15AD85")));
            Slider.ProgressBackgroundTintMode = PorterDuff.Mode.SrcIn;
            Slider.ProgressDrawable.SetColorFilter(

                new PorterDuffColorFilter(
                    Xamarin.Forms.Color.FromHex(Xamarin.Essentials.Preferences.Get("AccentColor", "#15AD85"))
                        .ToAndroid(),
                    PorterDuff.Mode.SrcIn));
            Slider.Thumb.SetColorFilter(
                Xamarin.Forms.Color.FromHex(Xamarin.Essentials.Preferences.Get("AccentColor", "#15AD85"))
                    .ToAndroid(),
                PorterDuff.Mode.SrcIn);
            var thumbSize = Slider.Thumb.IntrinsicWidth;

            var range = Element.Maximum - Element.Minimum;

            // Spacing is the view width less one and a half thumb widths, split into range gaps,
            // e.g. width 300, thumb 40 and range 4 give (300 - 40 - 20) / 4 = 60.
            var tickWidth = (Width - thumbSize - thumbSize / 2f) / range;

            // Draws range + 1 ticks, one for each whole value from Minimum to Maximum.
            for (var i = 0; i < range + 1; i++)
            {
                // The first tick sits one thumb width in, and each step pulls left by a tenth of
                // the thumb, e.g. tick 2 above lands at 120 + 40 - 8 = 152.
                var x = (i * tickWidth) + thumbSize - thumbSize * 0.1f * i;

                canvas.DrawLine(x, Height * 0.4f, x, Height * 0.6f, paint);
            }

            paint.Dispose();
            // The ticks are painted before the SeekBar, so the bar is drawn over them.
            return base.DrawChild(canvas, child, drawingTime);
        }
    }
}
