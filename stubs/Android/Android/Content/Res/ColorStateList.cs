// Stand-in for Android.Content.Res.ColorStateList (Mono.Android): a tint made from one colour.
using Android.Graphics;

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        private readonly Color _color;

        private ColorStateList(Color color)
        {
            _color = color;
        }

        public static ColorStateList ValueOf(Color color)
        {
            return new ColorStateList(color);
        }
    }
}
