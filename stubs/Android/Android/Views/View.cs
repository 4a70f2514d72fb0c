// Stand-in for Android.Views.View (Mono.Android): a native view's padding, background, scale and size as the
// renderers set and read them. Nothing is drawn on this stand-in device.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private Drawable _background;
        private Color _backgroundColor;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int PaddingLeft { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingBottom { get; private set; }

        public float ScaleY { get; set; } = 1f;

        public int Width { get; internal set; }

        public int Height { get; internal set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackground(Drawable background)
        {
            _background = background;
        }

        public void SetBackgroundColor(Color color)
        {
            _backgroundColor = color;
        }

        /// <summary>
        /// A view that does not handle the key returns false, as on Android.
        /// </summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            return false;
        }
    }
}
