using System.Collections.Generic;
using System.IO;
using Dorviro.Mobile.Core.Services.Platform;

namespace Dorviro.Mobile.Droid.Services
{
    public class FileSystemService : IFileSystem
    {
        /// <summary>
        /// The app-private data folder, not a shared documents folder.
        /// </summary>
        public string DocumentsPath => Xamarin.Essentials.FileSystem.AppDataDirectory;

        public IEnumerable<string> GetFilesInDirectory(string path)
        {
            // Top directory only; paths include the directory, and a missing directory throws.
            return Directory.GetFiles(path);
        }
    }
}
