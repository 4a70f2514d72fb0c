/*
 * Declares synchronization: an online check, an image-resource download returning a string,
 * syncing one entity type from a URL, and a full sync with optional progress.
 */
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Data.Entities.Models.Base;
using System;
using System.Threading.Tasks;

namespace Dorviro.Mobile.Remote.Core.Services
{
    public interface ISynchronizationService
    {
        bool isOnline();

        Task<string> DownloadImageResource(string url, string resource);

        /// <summary>
        /// TEntity must be a class with a parameterless constructor implementing IMetadataModel,
        /// and process receives one entity at a time.
        /// </summary>
        Task<DateTimeOffset> SynchronizeEntity<TEntity>(
            string url,
            Func<TEntity, Task> process = null,
            bool updateDate = true,
            ProgressNotifier progress = null,
            bool reload = false)
            where TEntity : class, IMetadataModel, new();

        Task Synchronize(bool initialOnly = false, bool reloadAll = false, ProgressNotifier progress = null);
    }
}
