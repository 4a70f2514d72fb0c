// Stand-in for Android.Graphics.PorterDuff, ColorFilter and PorterDuffColorFilter (Mono.Android): colour filters
// that tint a drawable.
namespace Android.Graphics
{
    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcIn = 5
        }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        private readonly Color _color;
        private readonly PorterDuff.Mode _mode;

        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            _color = color;
            _mode = mode;
        }
    }
}
