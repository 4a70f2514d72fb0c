// Stand-in for Android.Graphics.Drawables.Drawable (Mono.Android): something drawable that can be tinted.
namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        private ColorFilter _colorFilter;

        /// <summary>
        /// -1, as on Android for a drawable with no size of its own.
        /// </summary>
        public int IntrinsicWidth => -1;

        public void SetColorFilter(ColorFilter colorFilter)
        {
            _colorFilter = colorFilter;
        }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            _colorFilter = new PorterDuffColorFilter(color, mode);
        }
    }
}
