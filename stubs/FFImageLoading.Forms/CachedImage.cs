// Stand-in for FFImageLoading's CachedImage (assembly FFImageLoading.Forms): a plain Xamarin.Forms
// Image with the members this app sets.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool FadeAnimationEnabled { get; set; }
    }
}
