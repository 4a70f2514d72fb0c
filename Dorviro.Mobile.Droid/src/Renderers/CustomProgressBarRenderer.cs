/*
 * Replaces the renderer for every Xamarin.Forms ProgressBar and doubles the native bar's vertical
 * scale after each element change, making it twice as tall.
 */
using Dorviro.Mobile.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ProgressBar), typeof(CustomProgressBarRenderer))]
namespace Dorviro.Mobile.Droid.Renderers
{
    public class CustomProgressBarRenderer : ProgressBarRenderer
    {
        #region OnElementChanged

        protected override void OnElementChanged(ElementChangedEventArgs<ProgressBar> e)
        {
			base.OnElementChanged(e);

			Control.ScaleY = 2.0f;
		}
        #endregion
    }
}
