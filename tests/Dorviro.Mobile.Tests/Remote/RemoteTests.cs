/*
 * Integration tests for the app's HTTP, authentication and synchronisation services against the
 * local backend, built by Program.Build from a JSON data file in a temporary folder.
 * InitializeAsync creates one in-memory settings object and one SQLite database, then starts the
 * server. StartServer can later rebuild the server from other data and makes new services aimed at
 * its address, while the settings and database carry over. SignIn authenticates and also stores
 * the identity under "UserIdentity", which the refresh, synchronisation and upload tests rely on.
 * DisposeAsync disposes the server and the database, then deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Remote.Services;
using Dorviro.Mobile.Storage.Services;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Dorviro.Mobile.Tests.Remote
{
    /// <summary>
    /// The remote services against the backend stand-in, started on a free loopback port with a
    /// data file written here, and a database in a temporary folder.
    /// </summary>
    public class RemoteTests : IAsyncLifetime
    {
        /// <summary>
        /// Two users with the same password, one active and one not, one settings row with one
        /// phone code, one account with code A1, and three products, none deleted.
        /// </summary>
        const string Data = """
            {
              "users": [
                { "id": 1, "username": "ana", "password": "secret", "name": "Ana", "surname": "Lopez", "role": 1, "active": true },
                { "id": 2, "username": "luis", "password": "secret", "name": "Luis", "surname": "Ramos", "role": 1, "active": false }
              ],
              "generalsettings": [
                { "id": 1, "lastUpdate": "2026-01-01T00:00:00Z", "delete": false, "accentColor": "#15AD85",
                  "countryPhoneCodes": [ { "countryName": "Bangladesh", "countryCode": "+880" } ] }
              ],
              "account": [ { "id": 1, "lastUpdate": "2026-01-01T00:00:00Z", "delete": false, "code": "A1", "name": "Kiosk" } ],
              "product": [
                { "id": 1, "lastUpdate": "2026-01-01T00:00:00Z", "delete": false, "name": "Red" },
                { "id": 2, "lastUpdate": "2026-01-01T00:00:00Z", "delete": false, "name": "Blue" },
                { "id": 3, "lastUpdate": "2026-01-01T00:00:00Z", "delete": false, "name": "Gold" }
              ]
            }
            """;

        /// <summary>
        /// In-memory configuration whose StoragePath is the temporary folder; only IsAuthenticated
        /// depends on Identity.
        /// </summary>
        class Settings : IConfigurationService
        {
            readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            public Settings(string storagePath)
            {
                StoragePath = storagePath;
            }

            public string StoragePath { get; }

            public bool IsAuthenticated => Identity != null;

            public IUserIdentity Identity { get; set; }

            public Task<TValue> GetConfiguration<TValue>(string key)
            {
                // A missing key yields default; a stored value of another type makes the cast
                // throw.
                return Task.FromResult(_values.TryGetValue(key, out var value) ? (TValue)value : default);
            }

            public Task SetConfiguration<TValue>(string key, TValue value)
            {
                // A later call with the same key overwrites the value.
                _values[key] = value;
                return Task.CompletedTask;
            }
        }

        readonly string _folder = Directory.CreateTempSubdirectory("dorviro-remote").FullName;
        Settings _settings;
        DatabaseService _database;
        WebApplication _server;
        HttpService _http;
        AuthenticationService _authentication;
        SynchronizationService _synchronization;

        public async Task InitializeAsync()
        {
            _settings = new Settings(_folder);
            // The database is given the settings, which carry the temporary folder as StoragePath.
            _database = new DatabaseService(_settings);
            await StartServer(Data);
        }

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
            _database.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// (Re)starts the server on the data and points new services at it; the settings and the
        /// database are kept.
        /// </summary>
        async Task StartServer(string data)
        {
            // The first call finds no server; later ones dispose the old server before its data
            // file is overwritten.
            if (_server != null)
            {
                await _server.DisposeAsync();
            }
            var dataFile = Path.Combine(_folder, "data.json");
            File.WriteAllText(dataFile, data);
            // Port 0 lets the server take a free port, and the real address is read from Urls only
            // after StartAsync.
            _server = Dorviro.Server.Program.Build(dataFile, 0);
            await _server.StartAsync();

            // All three services are recreated so they target the new server, while sharing the
            // same settings and database.
            _http = new HttpService(new Uri(_server.Urls.First()), _settings);
            _authentication = new AuthenticationService(_http, _settings, _database);
            _synchronization = new SynchronizationService(_http, _settings, _database);
        }

        async Task<UserIdentity> SignIn()
        {
            var identity = await _authentication.AuthenticateAsync("ana", "secret", "1.0");
            // The refresh test checks the stored identity under this key.
            await _settings.SetConfiguration("UserIdentity", identity);
            return identity;
        }

        async Task<IList<TEntity>> Rows<TEntity>() where TEntity : class, new()
        {
            return await _database.GetRepository<TEntity>().GetAllAsync();
        }

        [Fact]
        public async Task SignInGivesIdentityForRightPasswordNullForWrongAndThrows500ForInactiveUser()
        {
            var identity = await _authentication.AuthenticateAsync("ana", "secret", "1.0");

            Assert.Equal("Ana", identity.Name);
            Assert.Equal(RoleType.TabletUser, identity.Role);
            // The identity holds the MD5 hash of the password as CalculateMD5Hash computes it, not
            // the password itself.
            Assert.Equal(_authentication.CalculateMD5Hash("secret"), identity.HashedPassword);
            Assert.NotEmpty(identity.AccessToken);
            // A wrong password returns null instead of throwing. The inactive user makes the
            // backend answer 500, which surfaces as an HttpRequestException whose message starts
            // with the status code.
            Assert.Null(await _authentication.AuthenticateAsync("ana", "wrong", "1.0"));
            var inactive = await Assert.ThrowsAsync<HttpRequestException>(() => _authentication.AuthenticateAsync("luis", "secret", "1.0"));
            Assert.StartsWith("500", inactive.Message);
        }

        [Fact]
        public async Task RefreshStoresTheRenewedIdentity()
        {
            var identity = await SignIn();

            var renewed = await _authentication.RefreshTokenAsync();

            // The refresh gives a new token and stores the same object in settings. The database
            // holds exactly one identity row with the new token, so the old row is replaced, not
            // added to.
            Assert.NotEqual(identity.AccessToken, renewed.AccessToken);
            Assert.Same(renewed, await _settings.GetConfiguration<UserIdentity>("UserIdentity"));
            Assert.Equal(renewed.AccessToken, Assert.Single(await Rows<UserIdentity>()).AccessToken);
        }

        [Fact]
        public async Task FullSynchronisationFillsTheTables()
        {
            await SignIn();
            // Whatever the divider, a completed sync must leave the notifier's progress at 1.
            var progress = new ProgressNotifier { Divider = 256 };

            await _synchronization.Synchronize(false, false, progress);

            var settings = Assert.Single(await Rows<GeneralSettings>());
            Assert.Equal("#15AD85", settings.AccentColor);
            Assert.Equal("+880", Assert.Single(settings.CountryPhoneCodes).CountryCode);
            Assert.Equal("Kiosk", Assert.Single(await Rows<Account>()).Name);
            Assert.Equal(new[] { "Red", "Blue", "Gold" }, (await Rows<Product>()).OrderBy(p => p.Id).Select(p => p.Name));
            Assert.Equal(1, progress.Progress);
        }

        [Fact]
        public async Task SecondSynchronisationBringsOnlyTheChangeAndRemovesDeletedRows()
        {
            await SignIn();
            // After the first sync, product 1 is edited only locally; the backend's row for it
            // stays as it was.
            await _synchronization.Synchronize();
            var products = _database.GetRepository<Product>();
            var red = await products.GetAsync(1);
            red.Name = "Red (edited here)";
            await products.SaveAsync(red);

            // The new data moves product 2 to a later lastUpdate with a new name and marks product
            // 3 deleted with a later lastUpdate; product 1 is unchanged.
            await StartServer(Data
                .Replace("""{ "id": 2, "lastUpdate": "2026-01-01T00:00:00Z", "delete": false, "name": "Blue" }""",
                         """{ "id": 2, "lastUpdate": "2026-02-01T00:00:00Z", "delete": false, "name": "Navy" }""")
                .Replace("""{ "id": 3, "lastUpdate": "2026-01-01T00:00:00Z", "delete": false""",
                         """{ "id": 3, "lastUpdate": "2026-02-01T00:00:00Z", "delete": true"""));
            // The server was rebuilt, so the user signs in again against it before the second
            // sync.
            await SignIn();
            await _synchronization.Synchronize();

            // Worked result: product 1 keeps its local edit because its lastUpdate did not move,
            // product 2 takes "Navy", and product 3 is removed, leaving two rows.
            Assert.Equal(new[] { "Red (edited here)", "Navy" }, (await Rows<Product>()).OrderBy(p => p.Id).Select(p => p.Name));
        }

        [Fact]
        public async Task RefusedUploadThrowsWithTheStatusCodeFirst()
        {
            await SignIn();

            // An account with code A1 is already in the backend data; the backend answers 409, and
            // PostAsync throws with that code at the start of the message.
            var refused = await Assert.ThrowsAsync<HttpRequestException>(
                () => _http.PostAsync<Account, Account>("/api/v1/accounts", new Account { Code = "A1", Name = "Kiosk 2" }));

            Assert.StartsWith("409", refused.Message);
        }

        [Fact]
        public async Task DownloadImageResourceStoresTheFileUnderStorage()
        {
            // The backend serves the files folder beside its data file; the three bytes are only
            // content to compare.
            Directory.CreateDirectory(Path.Combine(_folder, "files"));
            File.WriteAllBytes(Path.Combine(_folder, "files", "logo.png"), new byte[] { 1, 2, 3 });

            var path = await _synchronization.DownloadImageResource("files/logo.png", "BackgroundImage");

            // The file is stored under StoragePath with the key as its name, not the remote file
            // name.
            Assert.Equal(Path.Combine(_folder, "BackgroundImage"), path);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
        }
    }
}
