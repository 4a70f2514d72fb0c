// Stand-in for SignaturePad.Forms' SignaturePadView (assembly SignaturePad.Forms): a plain Xamarin.Forms
// view that keeps the strokes drawn on it and writes them out as a PNG image.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public class SignaturePadView : View
    {
        public static readonly BindableProperty CaptionTextProperty =
            BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(SignaturePadView));

        public static readonly BindableProperty ClearTextProperty =
            BindableProperty.Create(nameof(ClearText), typeof(string), typeof(SignaturePadView));

        public static readonly BindableProperty SignatureLineColorProperty =
            BindableProperty.Create(nameof(SignatureLineColor), typeof(Color), typeof(SignaturePadView), Color.Default);

        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        readonly List<Point[]> _strokes = new List<Point[]>();

        public event EventHandler StrokeCompleted;

        public string CaptionText
        {
            get { return (string)GetValue(CaptionTextProperty); }
            set { SetValue(CaptionTextProperty, value); }
        }

        public string ClearText
        {
            get { return (string)GetValue(ClearTextProperty); }
            set { SetValue(ClearTextProperty, value); }
        }

        public string PromptText { get; set; }

        public Color SignatureLineColor
        {
            get { return (Color)GetValue(SignatureLineColorProperty); }
            set { SetValue(SignatureLineColorProperty, value); }
        }

        public Color StrokeColor
        {
            get { return (Color)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        public float StrokeWidth { get; set; } = 2;

        public bool IsBlank
        {
            get { return _strokes.Count == 0; }
        }

        /// <summary>
        /// What a finger lifted from the pad gives: one stroke through the points, in pad coordinates.
        /// </summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            _strokes.Add(points.ToArray());
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            _strokes.Clear();
        }

        /// <summary>
        /// Draws the strokes on an image as large as the area they cover, or gives null for a blank pad;
        /// backgroundColor fills it with BackgroundColor (white when unset) instead of leaving it
        /// transparent. The pad shows no watermark, so includeWatermark adds nothing.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, bool backgroundColor = false, bool includeWatermark = false)
        {
            if (IsBlank)
            {
                return Task.FromResult<Stream>(null);
            }

            var points = _strokes.SelectMany(s => s).ToList();
            var pen = Math.Max(1, (int)Math.Ceiling(StrokeWidth));
            var left = points.Min(p => p.X) - pen;
            var top = points.Min(p => p.Y) - pen;
            var width = (int)Math.Ceiling(points.Max(p => p.X) - left) + pen;
            var height = (int)Math.Ceiling(points.Max(p => p.Y) - top) + pen;
            var pixels = new byte[width * height * 4];

            if (backgroundColor)
            {
                for (var i = 0; i < width * height; i++)
                {
                    Paint(pixels, i * 4, BackgroundColor.IsDefault ? Color.White : BackgroundColor);
                }
            }

            // Each stroke is stamped as square, pen-sized dots along straight segments, with no
            // smoothing or antialiasing, unlike the library, which draws smoothed lines through
            // the platform's graphics.
            foreach (var stroke in _strokes)
            {
                for (var i = 0; i < stroke.Length; i++)
                {
                    var from = stroke[Math.Max(0, i - 1)];
                    var to = stroke[i];
                    var steps = Math.Max(1, (int)Math.Ceiling(Math.Max(Math.Abs(to.X - from.X), Math.Abs(to.Y - from.Y))));

                    for (var step = 0; step <= steps; step++)
                    {
                        var x = (int)(from.X + (to.X - from.X) * step / steps - left);
                        var y = (int)(from.Y + (to.Y - from.Y) * step / steps - top);

                        for (var dy = -pen / 2; dy <= pen / 2; dy++)
                        {
                            for (var dx = -pen / 2; dx <= pen / 2; dx++)
                            {
                                if (x + dx >= 0 && x + dx < width && y + dy >= 0 && y + dy < height)
                                {
                                    Paint(pixels, ((y + dy) * width + x + dx) * 4, StrokeColor);
                                }
                            }
                        }
                    }
                }
            }

            // The format argument is never read, so the image is always PNG, while the library
            // also writes JPEG when asked.
            return Task.FromResult<Stream>(new MemoryStream(WritePng(pixels, width, height)));
        }

        static void Paint(byte[] pixels, int offset, Color color)
        {
            pixels[offset] = (byte)(color.R * 255);
            pixels[offset + 1] = (byte)(color.G * 255);
            pixels[offset + 2] = (byte)(color.B * 255);
            pixels[offset + 3] = (byte)(color.A * 255);
        }

        /// <summary>
        /// An 8-bit RGBA PNG: signature, IHDR, one zlib-compressed IDAT of unfiltered rows, IEND.
        /// </summary>
        static byte[] WritePng(byte[] pixels, int width, int height)
        {
            var raw = new MemoryStream();

            for (var row = 0; row < height; row++)
            {
                raw.WriteByte(0);
                raw.Write(pixels, row * width * 4, width * 4);
            }

            var data = raw.ToArray();
            var zlib = new MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x9C);

            using (var deflate = new DeflateStream(zlib, CompressionLevel.Optimal, true))
            {
                deflate.Write(data, 0, data.Length);
            }

            uint a = 1, b = 0;

            foreach (var value in data)
            {
                a = (a + value) % 65521;
                b = (b + a) % 65521;
            }

            zlib.Write(BigEndian((b << 16) | a), 0, 4);

            var header = new MemoryStream();
            header.Write(BigEndian((uint)width), 0, 4);
            header.Write(BigEndian((uint)height), 0, 4);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", zlib.ToArray());
            WriteChunk(png, "IEND", new byte[0]);

            return png.ToArray();
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var crc = 0xFFFFFFFFu;

            foreach (var value in typed)
            {
                crc ^= value;

                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }

            png.Write(BigEndian((uint)data.Length), 0, 4);
            png.Write(typed, 0, typed.Length);
            png.Write(BigEndian(crc ^ 0xFFFFFFFFu), 0, 4);
        }

        static byte[] BigEndian(uint value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
