// Stand-in for Xamarin.Essentials' FileSystem: the app data folder is $DORVIRO_DATA_DIR, or "dorviro" under
// the user's local application data; package files are the files shipped beside the app's binaries.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("DORVIRO_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dorviro");

                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static Task<Stream> OpenAppPackageFileAsync(string filename)
        {
            return Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
        }
    }
}
