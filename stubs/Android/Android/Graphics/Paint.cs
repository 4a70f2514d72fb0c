// Stand-in for Android.Graphics.Paint (Mono.Android): how a line or shape is drawn.
namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
        private Style _style = Style.Fill;

        public bool AntiAlias { get; set; }

        public float StrokeWidth { get; set; }

        /// <summary>
        /// Starts as colour 0 here, unlike Android's Paint, which starts black.
        /// </summary>
        public Color Color { get; set; }

        public void SetStyle(Style style)
        {
            _style = style;
        }

        public sealed class Style
        {
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();

            private Style()
            {
            }
        }
    }
}
