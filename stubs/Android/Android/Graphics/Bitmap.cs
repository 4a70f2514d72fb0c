// Stand-in for Android.Graphics.Bitmap (Mono.Android): an image loaded by an image source handler, kept as the
// encoded bytes it was read from.
namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        private byte[] _data;

        internal Bitmap(byte[] data)
        {
            _data = data;
        }

        public void Recycle()
        {
            _data = null;
        }
    }
}
