using System.Collections.Generic;

namespace Dorviro.Mobile.Core.Services.Platform
{
    public interface IFileSystem
    {
        string DocumentsPath { get; }

        /// <summary>
        /// The Android implementation returns full paths, not bare file names.
        /// </summary>
        IEnumerable<string> GetFilesInDirectory(string path);
    }
}
