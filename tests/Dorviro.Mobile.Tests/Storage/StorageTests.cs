/*
 * Tests of the SQLite storage layer and the offline map reader. Each test class instance opens a
 * fresh DatabaseService in its own temporary folder, and Dispose closes it and deletes the folder.
 * The repository tests cover parents saved and read with their child lists, filtered and paged
 * reads, counts, and removal by keys or by entity. The map test writes a tiles table by hand with
 * SQLite and reads it through OfflineMapService.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Storage.Repositories;
using Dorviro.Mobile.Storage.Services;
using SQLite;
using Xunit;

namespace Dorviro.Mobile.Tests.Storage
{
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// Storage needs only StoragePath here; both configuration methods throw, so any storage
        /// call reaching them would fail the test.
        /// </summary>
        class Configuration : IConfigurationService
        {
            public string StoragePath { get; set; }

            public bool IsAuthenticated { get; }

            public IUserIdentity Identity { get; set; }

            public Task<TValue> GetConfiguration<TValue>(string key) => throw new NotSupportedException();

            public Task SetConfiguration<TValue>(string key, TValue value) => throw new NotSupportedException();
        }

        readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        readonly DatabaseService _database;

        public StorageTests()
        {
            _database = new DatabaseService(new Configuration { StoragePath = _folder });
        }

        public void Dispose()
        {
            _database.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task ChildrenAreSavedReadBackAndReplacedWithTheirParent()
        {
            var repository = _database.GetRepository<GeneralSettings>();
            await repository.SaveAsync(new GeneralSettings
            {
                Id = 1,
                CountryPhoneCodes = new List<CountryPhoneCode>
                {
                    new CountryPhoneCode { CountryName = "A", CountryCode = "+1" },
                    new CountryPhoneCode { CountryName = "B", CountryCode = "+2" }
                }
            });

            // Reading the parent back fills its child list, each child carrying the parent's Id as
            // SettingsId.
            var settings = await repository.GetAsync(1);
            Assert.Equal(new[] { "A", "B" }, settings.CountryPhoneCodes.Select(c => c.CountryName));
            Assert.All(settings.CountryPhoneCodes, c => Assert.Equal(1, c.SettingsId));

            // Saving the parent again replaces its children with the current list: A removed, B
            // kept, C added without a SettingsId set by hand.
            settings.CountryPhoneCodes.RemoveAt(0);
            settings.CountryPhoneCodes.Add(new CountryPhoneCode { CountryName = "C" });
            await repository.SaveAsync(settings);

            var all = await repository.GetAllAsync();
            Assert.Equal(new[] { "B", "C" }, all.Single().CountryPhoneCodes.Select(c => c.CountryName));
        }

        [Fact]
        public async Task FilteredReadsAndCounts()
        {
            // The cast exposes the filtered read and count overloads of SqliteRepository.
            var repository = (SqliteRepository<Currency>)_database.GetRepository<Currency>();
            await repository.SaveAsync(new[]
            {
                new Currency { Id = 1, Code = "USD", Symbol = "$" },
                new Currency { Id = 2, Code = "EUR", Symbol = "€" },
                new Currency { Id = 3, Code = "CAD", Symbol = "$" }
            });

            // The arguments are a page size of 10000, an offset of 0 and the filter.
            var euros = await repository.GetAllAsync(10000, 0, c => c.Code == "EUR");

            Assert.Equal(2, euros.Single().Id);
            Assert.Equal(3, await repository.Count());
            // Two of the three rows, USD and CAD, have the "$" symbol.
            Assert.Equal(2, await repository.Count(c => c.Symbol == "$"));
        }

        [Fact]
        public async Task ReadsTakeAPageAndRemovalTakesPrimaryKeys()
        {
            var repository = (SqliteRepository<Currency>)_database.GetRepository<Currency>();
            await repository.SaveAsync(new[]
            {
                new Currency { Id = 1, Code = "USD" },
                new Currency { Id = 2, Code = "EUR" },
                new Currency { Id = 3, Code = "CAD" }
            });

            // A page of size 1 at offset 1 skips the first row and returns only the row with Id 2.
            Assert.Equal(new[] { 2 }, (await repository.GetAllAsync(1, 1)).Select(c => c.Id));

            // AsEnumerable selects the overload that removes by primary keys, so rows 1 and 3 go
            // and row 2 stays.
            await repository.RemoveAsync(new[] { 1, 3 }.AsEnumerable());
            Assert.Equal(new[] { 2 }, (await repository.GetAllAsync()).Select(c => c.Id));
        }

        [Fact]
        public async Task RemovingAParentDeletesItsChildren()
        {
            var surveys = (SqliteRepository<Survey>)_database.GetRepository<Survey>();
            for (var id = 1; id <= 3; id++)
            {
                await surveys.SaveAsync(new Survey { Id = id, SurveyLogs = new List<SurveyLog> { new SurveyLog { Action = "start" }, new SurveyLog { Action = "end" } } });
            }

            // Three surveys with two logs each make six logs. Removing survey 1 also removes its
            // two logs, leaving four, two of them for survey 3.
            await surveys.RemoveAsync(await surveys.GetAsync(1));

            var logs = (SqliteRepository<SurveyLog>)_database.GetRepository<SurveyLog>();
            Assert.Equal(new[] { 2, 3 }, (await surveys.GetAllAsync()).Select(s => s.Id).OrderBy(i => i));
            Assert.Equal(4, await logs.Count());
            Assert.Equal(2, await logs.Count(l => l.SurveyId == 3));
        }

        [Fact]
        public void OfflineMapServiceReadsMaxZoomAndTmsRows()
        {
            var path = Path.Combine(_folder, "map.mbtiles");
            // A PNG signature and IHDR chunk announcing a 512 x 512 tile.
            var png = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 2, 0, 0, 0, 2, 0 };
            using (var db = new SQLiteConnection(path))
            {
                db.Execute("create table tiles (zoom_level integer, tile_column integer, tile_row integer, tile_data blob)");
                // A one-byte tile at level 0, and the PNG tile at level 2, column 1, row 2.
                db.Execute("insert into tiles values (?, ?, ?, ?)", 0, 0, 0, new byte[] { 1 });
                db.Execute("insert into tiles values (?, ?, ?, ?)", 2, 1, 2, png);
            }

            var map = new OfflineMapService(path);
            // Row 1 counted from the top is row 2 counted from the bottom at level 2.
            var tile = map.GetTile(1, 1, 2);

            // The highest zoom level in the table is 2. Level 2 has 4 rows, so top row 1 becomes 4
            // − 1 − 1 = 2 from the bottom, which is the stored PNG row.
            Assert.Equal(2, map.MaxResolution);
            // The first two items are the width and height read from the tile's header, and the
            // third is its bytes unchanged.
            Assert.Equal(Tuple.Create(512, 512), Tuple.Create(tile.Item1, tile.Item2));
            Assert.Equal(png, tile.Item3);
            // No tile exists at level 1, so GetTile returns null.
            Assert.Null(map.GetTile(0, 0, 1));
        }
    }
}
