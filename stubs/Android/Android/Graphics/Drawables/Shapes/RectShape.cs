// Stand-in for Android.Graphics.Drawables.Shapes.Shape and RectShape (Mono.Android): the rectangle a ShapeDrawable
// draws.
namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
    }

    public class RectShape : Shape
    {
    }
}
