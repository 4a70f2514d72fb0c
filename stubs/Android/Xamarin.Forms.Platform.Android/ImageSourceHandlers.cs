// Stand-in for Xamarin.Forms.Platform.Android's IImageSourceHandler and its file, stream and uri handlers: each
// reads the image its source names into a Bitmap, or gives null when there is nothing to read.
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public interface IImageSourceHandler : IRegisterable
    {
        Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default);
    }

    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            var file = ((FileImageSource)imagesource).File;

            return File.Exists(file) ? new Bitmap(await File.ReadAllBytesAsync(file, cancelationToken)) : null;
        }
    }

    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            return LoadStreamAsync((IStreamImageSource)imagesource, cancelationToken);
        }

        internal static async Task<Bitmap> LoadStreamAsync(IStreamImageSource source, CancellationToken cancelationToken)
        {
            using (var stream = await source.GetStreamAsync(cancelationToken))
            {
                if (stream == null)
                {
                    return null;
                }

                var buffer = new MemoryStream();
                await stream.CopyToAsync(buffer, cancelationToken);
                return new Bitmap(buffer.ToArray());
            }
        }
    }

    /// <summary>
    /// A UriImageSource reads through the Forms download cache (the platform services' store).
    /// </summary>
    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            return StreamImagesourceHandler.LoadStreamAsync((IStreamImageSource)imagesource, cancelationToken);
        }
    }
}
