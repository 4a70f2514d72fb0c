using Syncfusion.XForms.Cards;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Implicit styles match exact types, so SfCardLayout styles skip this.
    /// </summary>
    public class CustomCard : SfCardLayout
    {
    }
}
