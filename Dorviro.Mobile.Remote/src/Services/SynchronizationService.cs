using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Data.Entities.Models.Base;
using Dorviro.Mobile.Remote.Core.Models;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Xamarin.Essentials;

namespace Dorviro.Mobile.Remote.Services
{
    /// <summary>
    /// Downloads the reference tables into the local database, each from GET api/v1/sync/{entity},
    /// incrementally from the entity's SyncDate.
    /// </summary>
    public class SynchronizationService : ISynchronizationService
    {
        private readonly IHttpService _httpService;
        private readonly IConfigurationService _configurationService;
        private readonly IDatabaseService _databaseService;

        public SynchronizationService(IHttpService httpService, IConfigurationService configurationService, IDatabaseService databaseService)
        {
            _httpService = httpService;
            _configurationService = configurationService;
            _databaseService = databaseService;
        }

        /// <summary>
        /// The same test as the app's HasConnection.
        /// </summary>
        public bool isOnline()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        /// <summary>
        /// Saves the image at url (relative to the service URL, or absolute) as the file named
        /// resource in the storage folder and returns its path. A failed download throws and leaves
        /// any earlier copy in place.
        /// </summary>
        public async Task<string> DownloadImageResource(string url, string resource)
        {
            var path = Path.Combine(_configurationService.StoragePath, resource);
            using (var image = new MemoryStream())
            {
                await _httpService.DownloadAsync(url, image, null, true);
                File.WriteAllBytes(path, image.ToArray());
            }
            return path;
        }

        /// <summary>
        /// Fetches the rows changed since the entity's SyncDate (all rows when reload is set or the
        /// entity was never synchronised), saves them with their children, removes those marked
        /// Delete, and runs process on each saved row. The new SyncDate is the latest LastUpdate
        /// received, so it follows the server's clock; it is stored when updateDate is set and
        /// returned.
        /// </summary>
        public async Task<DateTimeOffset> SynchronizeEntity<TEntity>(
            string url,
            Func<TEntity, Task> process = null,
            bool updateDate = true,
            ProgressNotifier progress = null,
            bool reload = false)
            where TEntity : class, IMetadataModel, new()
        {
            var syncDates = _databaseService.GetRepository<SyncDate>();
            var syncDate = await syncDates.GetAsync(typeof(TEntity).Name);
            var query = reload || syncDate == null
                ? null
                : new Dictionary<string, object> { { "since", syncDate.LastUpdate.ToString("o", CultureInfo.InvariantCulture) } };

            var response = await _httpService.GetAsync<ReadResponse<TEntity>>(url, query);

            var repository = _databaseService.GetRepository<TEntity>();
            var lastUpdate = syncDate?.LastUpdate ?? DateTimeOffset.MinValue;
            foreach (var row in response.Data)
            {
                if (row.Delete)
                {
                    await repository.RemoveAsync(row);
                }
                else
                {
                    await repository.SaveAsync(row);
                    if (process != null)
                    {
                        await process(row);
                    }
                }

                if (row.LastUpdate > lastUpdate)
                {
                    lastUpdate = row.LastUpdate;
                }
            }

            if (updateDate && lastUpdate != DateTimeOffset.MinValue)
            {
                await syncDates.SaveAsync(new SyncDate { Entity = typeof(TEntity).Name, LastUpdate = lastUpdate });
            }

            if (progress != null)
            {
                progress.CurrentStep++;
                progress.Progress = (double)progress.CurrentStep / progress.Divider;
            }

            return lastUpdate;
        }

        /// <summary>
        /// Synchronises every table that comes from the server; initialOnly limits it to the
        /// settings and the translations, which the app needs first. Progress counts tables:
        /// Divider becomes their number and Progress runs from 0 to 1.
        /// </summary>
        public async Task Synchronize(bool initialOnly = false, bool reloadAll = false, ProgressNotifier progress = null)
        {
            var tables = new List<Func<Task>>
            {
                () => SynchronizeTable<GeneralSettings>(reloadAll, progress),
                () => SynchronizeTable<InterfaceField>(reloadAll, progress)
            };

            if (!initialOnly)
            {
                tables.AddRange(new List<Func<Task>>
                {
                    () => SynchronizeTable<Currency>(reloadAll, progress),
                    () => SynchronizeTable<Template>(reloadAll, progress),
                    () => SynchronizeTable<Agency>(reloadAll, progress),
                    () => SynchronizeTable<Region>(reloadAll, progress),
                    () => SynchronizeTable<Municipality>(reloadAll, progress),
                    () => SynchronizeTable<AccountClassification>(reloadAll, progress),
                    () => SynchronizeTable<Account>(reloadAll, progress),
                    () => SynchronizeTable<DistributionChannels>(reloadAll, progress),
                    () => SynchronizeTable<ActivityType>(reloadAll, progress),
                    () => SynchronizeTable<Brand>(reloadAll, progress),
                    () => SynchronizeTable<SubBrand>(reloadAll, progress),
                    () => SynchronizeTable<ProductCategory>(reloadAll, progress),
                    () => SynchronizeTable<Product>(reloadAll, progress),
                    () => SynchronizeTable<ProductCriteria>(reloadAll, progress),
                    () => SynchronizeTable<ConfigurableFields>(reloadAll, progress),
                    () => SynchronizeTable<Content>(reloadAll, progress),
                    () => SynchronizeTable<Game>(reloadAll, progress),
                    () => SynchronizeTable<DynamicQuestionary>(reloadAll, progress),
                    () => SynchronizeTable<QuestionTypes>(reloadAll, progress),
                    () => SynchronizeTable<Question>(reloadAll, progress),
                    () => SynchronizeTable<QuestionsValues>(reloadAll, progress),
                    () => SynchronizeTable<PageConfiguration>(reloadAll, progress),
                    () => SynchronizeTable<PageQuestion>(reloadAll, progress),
                    () => SynchronizeTable<PageValue>(reloadAll, progress),
                    () => SynchronizeTable<Incentive>(reloadAll, progress),
                    () => SynchronizeTable<IncentiveRule>(reloadAll, progress),
                    () => SynchronizeTable<SwitchBoardMatrix>(reloadAll, progress),
                    () => SynchronizeTable<AmbassadorRoute>(reloadAll, progress),
                    () => SynchronizeTable<AmbassadorAccount>(reloadAll, progress),
                    () => SynchronizeTable<CountryCode>(reloadAll, progress),
                    () => SynchronizeTable<OTPConfiguration>(reloadAll, progress)
                });
            }

            if (progress != null)
            {
                progress.Divider = tables.Count;
                progress.CurrentStep = 0;
                progress.Progress = 0;
            }

            foreach (var table in tables)
            {
                await table();
            }
        }

        /// <summary>
        /// The entity's route is its class name in lower case.
        /// </summary>
        private Task<DateTimeOffset> SynchronizeTable<TEntity>(bool reload, ProgressNotifier progress)
            where TEntity : class, IMetadataModel, new()
        {
            return SynchronizeEntity<TEntity>("api/v1/sync/" + typeof(TEntity).Name.ToLowerInvariant(), null, true, progress, reload);
        }
    }
}
