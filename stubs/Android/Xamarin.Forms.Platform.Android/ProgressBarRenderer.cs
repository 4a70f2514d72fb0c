// Stand-in for Xamarin.Forms.Platform.Android's ProgressBarRenderer: a Forms ProgressBar (0..1) shown in an
// Android ProgressBar (0..10000).
using System.ComponentModel;
using AProgressBar = Android.Widget.ProgressBar;

namespace Xamarin.Forms.Platform.Android
{
    public class ProgressBarRenderer : ViewRenderer<ProgressBar, AProgressBar>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ProgressBar> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new AProgressBar(Context) { Max = 10000 });
                }

                Control.Progress = (int)(e.NewElement.Progress * 10000);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only Progress is mirrored in this stub; Xamarin.Forms also applies the element's
            // ProgressColor to the bar.
            if (e.PropertyName == ProgressBar.ProgressProperty.PropertyName)
            {
                Control.Progress = (int)(Element.Progress * 10000);
            }
        }
    }
}
