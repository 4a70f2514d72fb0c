// Stand-in for Android.Graphics.Canvas (Mono.Android): what a view draws on. Nothing is drawn on this stand-in
// device, so a line drawn here goes nowhere.
namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
        }
    }
}
