using Syncfusion.XForms.Buttons;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Implicit styles match exact types, so SfButton styles skip this.
    /// </summary>
    public class CustomButton : SfButton
    {
    }
}
