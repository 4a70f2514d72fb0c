// Stand-in for Android.Graphics.Drawables.ShapeDrawable (Mono.Android): a shape drawn with a paint.
using Android.Graphics.Drawables.Shapes;

namespace Android.Graphics.Drawables
{
    public class ShapeDrawable : Drawable
    {
        private readonly Shape _shape;

        public ShapeDrawable(Shape shape)
        {
            _shape = shape;
        }

        public Paint Paint { get; } = new Paint();
    }
}
