/*
 * Event data carrying a file path and whether that file was saved, for download-completion
 * handlers.
 */
using System;

namespace Dorviro.Mobile.Remote.Core.Models
{
    public class DownloadEventArgs : EventArgs
    {
        public string FilePath = string.Empty;
        public bool FileSaved;

        public DownloadEventArgs(string filePath, bool fileSaved)
        {
            FilePath = filePath;
            FileSaved = fileSaved;
        }
    }
}
