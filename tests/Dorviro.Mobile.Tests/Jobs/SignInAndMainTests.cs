/*
 * End-to-end tests that drive the app through AppSession. Each test starts the local backend and
 * the app, reads the rendered terminal screen and issues tap, type, pick, ok and cancel commands
 * by screen line number. Calling StartApp again on the same data folder acts as a later device
 * start, online or with network "None". StopServer and StartServer make the backend fail and come
 * back. Some tests also reach past the screen into the backend's Store, the app's resources and
 * preferences, or its database, to set up or check state. Each session is disposed at the end of
 * its test through using.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Sync.Sync;
using Dorviro.Mobile.Storage.Core.Services;
using Xunit;

namespace Dorviro.Mobile.Tests.Jobs
{
    /// <summary>
    /// Signing in (online, offline, after a failed backend), synchronising, the main screen, the info popup and log off.
    /// </summary>
    public class SignInAndMainTests
    {
        [Fact]
        public async Task OnlineLoginGivesItsMessagesThenTheMainScreen()
        {
            using var session = await AppSession.Start();
            session.WaitFor("== LoginPage");

            // A type command with only a line number leaves the field empty, so after both fields
            // the page renders each one as an underscore followed by its required-field message.
            session.Execute($"type {session.LineOf("Username")}");
            session.Execute($"type {session.LineOf("Password")}");
            var screen = session.WaitFor("Password: _ ! Enter your password");
            Assert.Contains("Username: _ ! Enter your username", screen);

            // A wrong password is reported on the page itself, so no alert has to be dismissed
            // before the next login.
            session.Login("ana", "wrong");
            session.WaitFor("Wrong username or password");

            // The second account is refused as inactive through an alert, and ok must dismiss it
            // before the login page takes input again.
            session.Login("luis", "secret");
            session.WaitFor("This user is inactive");
            session.Execute("ok");

            session.Login("ana", "secret");
            // "Activity type" is the first picker of the main page, so seeing it means the login
            // went through.
            session.WaitFor("Activity type");
        }

        [Fact]
        public async Task OfflineLoginChecksTheStoredIdentity()
        {
            using var session = await AppSession.Start();
            session.WaitFor("== LoginPage");
            // This first online login is what lets a later offline start check credentials at all.
            session.Login("ana", "secret");
            session.WaitFor("Activity type");

            // Same data folder, device started offline; the backend keeps running.
            session.StartApp("None");
            session.WaitFor("== LoginPage");
            session.Login("ana", "wrong");
            session.WaitFor("You are offline. Cannot verify credentials");
            session.Execute("ok");

            // The right password passes offline but still raises an alert. The assertion only
            // rules out the credential failure, and ok must dismiss it before the main page shows.
            session.Login("ana", "secret");
            Assert.DoesNotContain("Cannot verify", session.WaitFor("== Alert"));
            session.Execute("ok");
            session.WaitFor("Activity type");
        }

        [Fact]
        public async Task TryAgainSynchronisesOnceTheBackendAnswers()
        {
            using var session = await AppSession.Start();
            session.WaitFor("== LoginPage");
            // With the backend stopped, the restarted app finds nothing on its port and lands on
            // the offline page.
            await session.StopServer();

            session.StartApp();
            session.WaitFor("== OfflinePage");
            // A retry while the backend is still down must leave the offline page showing. The
            // one-second delay lets the retry finish first, otherwise WaitFor could match the page
            // shown before the tap.
            session.Execute($"tap {session.LineOf("[Try Again]")}");
            await Task.Delay(1000);
            session.WaitFor("== OfflinePage");

            // StartServer reuses the session's saved port, so the ServiceUrl written by StartApp
            // still points at it and the next Try Again reaches the login page.
            await session.StartServer();
            session.Execute($"tap {session.LineOf("[Try Again]")}");
            session.WaitFor("== LoginPage");
        }

        [Fact]
        public async Task SyncBringsChangesAndTheThemeFollowsTheSettings()
        {
            using var session = await AppSession.Start();
            session.WaitFor("== LoginPage");
            session.Login("ana", "secret");
            session.WaitFor("Activity type");
            // After the first sync the theme colour comes from the general settings. The
            // background image path is kept in preferences, and the file itself is stored in the
            // data folder under the key name.
            Assert.Equal("#15AD85", Xamarin.Forms.Application.Current.Resources["PrimaryColor"]);
            Assert.Equal("files/background.png", Xamarin.Essentials.Preferences.Get("BackgroundImage", null));
            Assert.True(File.Exists(Path.Combine(session.DataFolder, "BackgroundImage")));

            // The info popup's sync shows its progress on the sync page.
            SyncPage syncPage = null;
            // The handler keeps the last SyncPage that appeared; the ?? keeps it when other pages
            // appear later, so it is still set after the return to the main page.
            Xamarin.Forms.Application.Current.PageAppearing += (sender, page) => syncPage = page as SyncPage ?? syncPage;
            session.Execute($"tap {session.LineOf("[Info.png]")}");
            session.Execute($"tap {session.WaitForLine("[Synchronise]")}");
            session.WaitFor("Activity type");
            // Progress 1 means the sync page's bar reached its end before the main page came back.
            Assert.Equal(1, syncPage.Descendants().OfType<Xamarin.Forms.ProgressBar>().Single().Progress);

            // A changed row is sent again; a row edited in place keeps its lastUpdate, so it is no change.
            var settings = (JsonObject)session.Store.Rows("generalsettings", null)[0].DeepClone();
            settings["accentColor"] = "#AA3300";
            settings["healthWarningMessage"] = "TOBACCO HARMS";
            session.Store.Save("generalsettings", settings);
            var norte = (JsonObject)session.Store.Rows("municipality", null)[1].DeepClone();
            norte["name"] = "Norte Nuevo";
            session.Store.Save("municipality", norte);
            // Worked case: the first city is edited in place and the second is saved as a clone,
            // so the later City picker must still show "Centro" beside "Norte Nuevo".
            session.Store.Rows("municipality", null)[0]["name"] = "Centro Viejo";

            session.StartApp();
            // The new warning text shows before login, so the changed settings reach the restarted
            // app before sign-in.
            session.WaitFor("TOBACCO HARMS");
            session.Login("ana", "secret");
            session.Pick("Activity type", "Visit");
            session.WaitFor("City [0:Centro 1:Norte Nuevo]");
            Assert.Equal("#AA3300", Xamarin.Forms.Application.Current.Resources["PrimaryColor"]);
        }

        [Fact]
        public async Task MainScreenShowsTodaysRouteThenACitysAccounts()
        {
            // Today at noon, written without a zone, replaces the route's date in the example data
            // so that its route visit falls on today.
            var today = DateTimeOffset.Now.Date.AddHours(12).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            using var session = await AppSession.Start(AppSession.ExampleData.Replace("2025-06-02T09:00:00Z", today));
            session.WaitFor("== LoginPage");
            session.Login("ana", "secret");

            session.Pick("Activity type", "Route visit");
            session.WaitFor("map: Bar Norte, Kiosk Plaza");
            // Each stop's switch sits three lines above its address line, so the offset taps the
            // switch.
            session.Execute($"tap {session.LineOf("Bar Norte, Calle Norte 5") - 3}");
            session.Execute($"tap {session.LineOf("Kiosk Plaza, Plaza 1") - 3}");
            // After tapping both stops, only the second stop's switch is checked, so choosing a
            // stop clears the one chosen before.
            var screen = session.WaitFor("[x] Switch");
            Assert.Single(screen.Split('\n'), line => line.Contains("[x] Switch"));
            Assert.Equal(session.LineOf("[x] Switch"), session.LineOf("Kiosk Plaza, Plaza 1") - 3);

            session.Pick("Activity type", "Visit");
            // Choice 1 is the second city; its account picker then holds a single account, and
            // picking it fills in the address.
            session.Execute($"pick {session.WaitForLine("City")} 1");
            session.Execute($"pick {session.WaitForLine("Account [0:Bar Norte]")} 0");
            session.WaitFor("Address: Calle Norte 5_");
        }

        [Fact]
        public async Task InfoPopupShowsTheUserAndLogOffAsksWhileDataIsNotSent()
        {
            using var session = await AppSession.Start();
            session.WaitFor("== LoginPage");
            session.Login("ana", "secret");
            session.Execute($"tap {session.WaitForLine("[Info.png]")}");
            var popup = session.WaitFor("== Popup");
            Assert.Contains("Ana Lopez (ana)", popup);
            Assert.Contains("1.0.0", popup);
            session.Execute($"tap {session.LineOf("[Log off]")}");
            session.WaitFor("== LoginPage");

            session.Login("ana", "secret");
            // A survey saved straight into the app's database counts as data not sent yet, so log
            // off now asks before leaving.
            await DependencyResolver.Current.Get<IDatabaseService>().GetRepository<Survey>().SaveAsync(new Survey { Id = 1 });
            session.Execute($"tap {session.WaitForLine("[Info.png]")}");
            session.Execute($"tap {session.WaitForLine("[Log off]")}");
            session.WaitFor("Some data is not sent yet. Log off anyway?");
            // Cancel keeps the user signed in on the main page; the second attempt answers ok and
            // reaches the login page.
            session.Execute("cancel");
            session.WaitFor("Activity type");

            session.Execute($"tap {session.LineOf("[Info.png]")}");
            session.Execute($"tap {session.WaitForLine("[Log off]")}");
            session.WaitFor("Some data is not sent yet. Log off anyway?");
            session.Execute("ok");
            session.WaitFor("== LoginPage");
        }
    }
}
