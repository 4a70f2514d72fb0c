// Stand-in for Xamarin.Forms.Platform.Android's ColorExtensions: a Forms colour as an Android colour.
using AColor = Android.Graphics.Color;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            return new AColor(unchecked((int)((uint)(self.A * 255) << 24 | (uint)(self.R * 255) << 16
                | (uint)(self.G * 255) << 8 | (uint)(self.B * 255))));
        }
    }
}
