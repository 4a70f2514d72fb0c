/*
 * Declares downloading from a URL to a filename, in awaitable or blocking form, with an event that
 * carries a DownloadEventArgs.
 */
using Dorviro.Mobile.Remote.Core.Models;
using System;
using System.Threading.Tasks;

namespace Dorviro.Mobile.Remote.Core.Services
{
    public interface IDownloadService
    {
        Task DownloadFileAsync(string url, string filename);

        void DownloadFile(string url, string filename);

        event EventHandler<DownloadEventArgs> OnFileDownloaded;
    }
}
