// Stand-in for Sharpnado's MaterialFrame (assembly Sharpnado.MaterialFrame): a plain Xamarin.Forms
// Frame that keeps the theme and blur style this app sets.
using Xamarin.Forms;

namespace Sharpnado.MaterialFrame
{
    public class MaterialFrame : Frame
    {
        public enum Theme
        {
            AcrylicBlur,
            Dark,
            Light
        }

        public enum BlurStyle
        {
            Dark,
            Light
        }

        public Theme MaterialTheme { get; set; }

        public BlurStyle MaterialBlurStyle { get; set; }
    }
}
