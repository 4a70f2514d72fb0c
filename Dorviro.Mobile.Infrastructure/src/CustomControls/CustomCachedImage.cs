using FFImageLoading.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Implicit styles match exact types, so CachedImage styles skip this.
    /// </summary>
    public class CustomCachedImage : CachedImage
    {
    }
}
