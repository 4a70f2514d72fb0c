/*
 * Downloads files to local paths in two ways. DownloadFileAsync fetches the whole body with a
 * shared HttpClient that has a five-minute timeout, then writes it to disk. DownloadFile starts a
 * WebClient transfer and reports its completion through OnFileDownloaded. A failure on either path
 * raises that event with a false flag. Only the WebClient path raises it on success.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Dorviro.Mobile.Remote.Core.Models;
using Dorviro.Mobile.Remote.Core.Services;

namespace Dorviro.Mobile.Droid.Services
{
    public class AndroidDownloader : IDownloadService
    {
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        private readonly HttpClient _httpClient = new HttpClient {Timeout = TimeSpan.FromMinutes(5)};

        /// <summary>
        /// Returns the body bytes only for a 200 response. Any other status, a timeout or an
        /// exception yields null instead of throwing.
        /// </summary>
        private async Task<byte[]> DownloadContentAsync(string contentUrl)
        {
            try
            {
                using (var httpResponse = await _httpClient.GetAsync(contentUrl))
                {
                    if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        return await httpResponse.Content.ReadAsByteArrayAsync();
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task DownloadFileAsync(string url, string filename)
        {
            // The target folder is created before the download so the write has a place to go, and
            // missing parent folders are created too.
            var directoryName = Path.GetDirectoryName(filename);

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            var result = await DownloadContentAsync(url);

            // A failed download writes nothing and is reported through OnFileDownloaded.
            if (result == null)
            {
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(filename, false));
                return;
            }

            // A successful download overwrites any existing file and raises no event.
            File.WriteAllBytes(filename, result);
        }

        public void DownloadFile(string url, string filename)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadFileCompleted += Completed;
                    // The file name rides as the download's user state so Completed can recover it,
                    // without changing the requested URL.
                    client.DownloadFileAsync(new Uri(url), filename, filename);
                }
            }
            catch
            {
                // Errors while starting the transfer, such as a URL that new Uri rejects, are
                // reported as a failed download.
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(filename, false));
            }
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            var fileName = (string) e.UserState;

            if (e.Error != null)
            {
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(fileName, false));
            }
            else
            {
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(fileName, true));
            }
        }
    }
}
