// Stand-in for the Xamarin.Forms 4 experimental MediaSource: names the media, a file path or a URI.
namespace Xamarin.Forms
{
    public class MediaSource
    {
        private MediaSource(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public static MediaSource FromFile(string file)
        {
            return new MediaSource(file);
        }

        public static implicit operator MediaSource(string source)
        {
            return source == null ? null : new MediaSource(source);
        }
    }
}
