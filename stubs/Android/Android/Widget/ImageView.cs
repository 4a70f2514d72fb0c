// Stand-in for Android.Widget.ImageView (Mono.Android): shows one bitmap or resource, scaled by a scale type.
using Android.Content;
using Android.Graphics;

namespace Android.Widget
{
    public class ImageView : Views.View
    {
        private ScaleType _scaleType = ScaleType.FitCenter;
        private Bitmap _bitmap;
        private int _resourceId;

        public ImageView(Context context)
            : base(context)
        {
        }

        public void SetScaleType(ScaleType scaleType)
        {
            _scaleType = scaleType;
        }

        public void SetImageResource(int resId)
        {
            _resourceId = resId;
            _bitmap = null;
        }

        public void SetImageBitmap(Bitmap bitmap)
        {
            _bitmap = bitmap;
            _resourceId = 0;
        }

        /// <summary>
        /// This stub has only three scale types; Android also has Center, CenterInside, FitStart,
        /// FitEnd and Matrix.
        /// </summary>
        public sealed class ScaleType
        {
            public static readonly ScaleType CenterCrop = new ScaleType();
            public static readonly ScaleType FitCenter = new ScaleType();
            public static readonly ScaleType FitXy = new ScaleType();

            private ScaleType()
            {
            }
        }
    }
}
