using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Image that the platform loads at once instead of in the background.
    /// </summary>
    public class EagerImage : Image
    {
    }
}
