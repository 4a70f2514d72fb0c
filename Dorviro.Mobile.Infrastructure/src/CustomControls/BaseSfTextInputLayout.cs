/*
 * Text input layout base that applies platform defaults in its constructor: on iOS a filled
 * container with no reserved assistive-label space, on desktop a larger hint label, and on every
 * platform a right margin.
 */
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    public class BaseSfTextInputLayout : SfTextInputLayout
    {
        public BaseSfTextInputLayout()
        {
            //https://help.syncfusion.com/xamarin/text-input-layout/overview#container-types
            if (Device.RuntimePlatform == Device.iOS)
            {
                ContainerType = Syncfusion.XForms.TextInputLayout.ContainerType.Filled; //not working for now
                ReserveSpaceForAssistiveLabels = false; //I don't know how to remove it
            }
            // Checks the idiom rather than the platform, so this applies on any desktop device.
            if (Device.Idiom == TargetIdiom.Desktop)
                HintLabelStyle = new LabelStyle() { FontSize = 18f }; // https://help.syncfusion.com/xamarin/text-input-layout/label-style

            //https://help.syncfusion.com/xamarin/text-input-layout/overview
            Margin = new Thickness(0, 0, 6, 0);
        }
    }
}
