using Syncfusion.SfBusyIndicator.XForms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Implicit styles match exact types, so SfBusyIndicator styles skip this.
    /// </summary>
    public class CustomActivityIndicator : SfBusyIndicator
    {
    }
}
