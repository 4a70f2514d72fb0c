// Stand-in for Android.Graphics.Color (Mono.Android): an ARGB colour, the named ones 002 uses and ParseColor.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Gray => new Color(unchecked((int)0xFF888888));

        /// <summary>
        /// Reads #RRGGBB or #AARRGGBB, as Android does; anything else is an error.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString == null || colorString.Length != 7 && colorString.Length != 9 || colorString[0] != '#')
            {
                throw new ArgumentException("Unknown color", nameof(colorString));
            }

            var value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

            return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xFF000000 : value)));
        }
    }
}
