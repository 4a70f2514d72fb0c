/*
 * Runs whole jobs through an AppSession that drives the app with text commands such as tap, type,
 * pick and ok, aimed at lines of the rendered screen. Behind it, a backend store keeps in its rows
 * whatever the app posted. Each test signs in on the session's example data with two products
 * added. The tests then create accounts, list and send stored surveys, read the survey dashboard,
 * or send an OTP and upload an activity while the store refuses a given number of calls through
 * RefusedCalls. Local rows are seeded straight through the database repositories, and results are
 * checked both in the store and in those repositories.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Storage.Core.Services;
using Xunit;

namespace Dorviro.Mobile.Tests.Jobs
{
    public class AccountAndSurveyJobsTests
    {
        /// <summary>
        /// These are the messages for the required fields; an empty new-account screen shows all of
        /// them.
        /// </summary>
        private static readonly string[] s_requiredMessages =
            { "Write a Code", "Write a Name", "Write an Address", "Write a municipality", "Write a region" };

        [Fact]
        public async Task NewAccountNeedsEachRequiredFieldThenReachesBackendAndAccountList()
        {
            // using disposes the session when the test ends.
            using var session = await SignedIn();
            // Commands name their target by screen line, which LineOf finds from a text on that
            // line.
            session.Execute($"tap {session.LineOf("[add.png]")}");
            var screen = session.WaitFor("== AccountPage");
            Assert.All(s_requiredMessages, message => Assert.Contains(message, screen));

            session.Execute($"tap {session.LineOf("[btnSave]")}");
            // Saving with every field empty leaves the account page open.
            Assert.Contains("== AccountPage", session.Screen.Render());

            session.Execute($"type {session.LineOf("Account code")} A900");
            session.Execute($"type {session.LineOf("Account:")} Kiosk Nuevo");
            session.Execute($"type {session.LineOf("Address")} Calle Sol 3");
            session.Execute($"pick {session.LineOf("City")} 0");
            // Once code, name, address and city are filled in, only the region message is left.
            Assert.Equal(new[] { "Write a region" }, s_requiredMessages.Where(session.Screen.Render().Contains));
            session.Execute($"pick {session.LineOf("txtRegions")} 0");
            session.Execute($"pick {session.LineOf("txtClassifications")} 0");
            session.Execute($"tap {session.LineOf("[btnSave]")}");

            // A successful save returns the app to the main page.
            session.WaitFor("== MainPage");
            session.Pick("Activity type", "Visit");
            // The store holds the posted account, and Single shows that code A900 reached it
            // exactly once.
            var posted = session.Store.Rows("account", null).Single(a => (string)a["code"] == "A900");
            // Index 0 was picked for city, region and classification, and each gave id 1.
            Assert.Equal(("Kiosk Nuevo", 1, 1, 1), ((string)posted["name"], (int)posted["municipalityId"], (int)posted["regionId"], (int?)posted["classificationId"]));
            session.Pick("City", "Centro");
            // The account list for Centro now shows the new account next to Kiosk Plaza.
            session.WaitFor("Account [0:Kiosk Nuevo 1:Kiosk Plaza]");
        }

        [Fact]
        public async Task NewAccountWithExistingCodeOrNameIsRefused()
        {
            using var session = await SignedIn();
            session.Execute($"tap {session.LineOf("[add.png]")}");
            session.WaitFor("== AccountPage");
            // A001 is a code the example data already has, so the save is refused.
            session.Execute($"type {session.LineOf("Account code")} A001");
            session.Execute($"type {session.LineOf("Account:")} Kiosk Nuevo");
            session.Execute($"type {session.LineOf("Address")} Calle Sol 3");
            session.Execute($"pick {session.LineOf("City")} 0");
            session.Execute($"pick {session.LineOf("txtRegions")} 0");

            session.Execute($"tap {session.LineOf("[btnSave]")}");
            session.WaitFor("The account code already exists");
            // ok dismisses the alert.
            session.Execute("ok");
            session.WaitFor("== AccountPage");
            session.Execute($"type {session.LineOf("Account code")} A900");
            session.Execute($"type {session.LineOf("Account:")} Kiosk Plaza");
            session.Execute($"tap {session.LineOf("[btnSave]")}");
            // The second try uses a new code but the name Kiosk Plaza, which is already taken, and
            // it gets the same message.
            session.WaitFor("The account code already exists");

            // Neither try reached the backend, so the store still has only its two accounts.
            Assert.Equal(2, session.Store.Rows("account", null).Count);
        }

        [Fact]
        public async Task SurveyDataListsTheStoredActivityAndSendsItToTheBackend()
        {
            using var session = await SignedIn();
            // 6 a.m. today, so the visit falls on today's date.
            var start = DateTime.Today.AddHours(6);
            // The negative ids are the local ids that StoreVisit gives rows not yet uploaded.
            await StoreVisit(start, new Survey { Id = -1, ProductQuantity = 1, CurrentProductId = 1 }, new Survey { Id = -2, ProductQuantity = 2, CurrentProductId = 1 });

            session.Execute($"tap {session.LineOf("[Info.png]")}");
            session.WaitFor("[Survey data]");
            session.Execute($"tap {session.LineOf("[Survey data]")}");
            // The line is built from the stored visit: activity type, city and account, then the
            // start date and time in the list's format.
            session.WaitFor($"Visit - Centro - Kiosk Plaza - {start:dd/MM/yyyy} | {start:hh:mm tt} | 2 - 3 - 0");
            session.Execute($"tap {session.LineOf("[lblSend]")}");

            session.WaitFor("== MainPage");
            var sent = session.Store.Rows("activity", null).Single();
            // Sending posts one activity carrying both surveys and then removes the activity and
            // surveys from the local database.
            Assert.Equal(2, sent["surveys"].AsArray().Count);
            Assert.Empty(await Database.GetRepository<Activity>().GetAllAsync());
            Assert.Empty(await Database.GetRepository<Survey>().GetAllAsync());
        }

        [Fact]
        public async Task SurveyDashboardCountsTodaysFinishedSurveysPerProduct()
        {
            using var session = await SignedIn();
            var today = DateTime.Today.AddHours(6);
            // Three surveys are dated today, two for product 1 and one for product 2, and one is
            // dated yesterday.
            await StoreVisit(today,
                new Survey { Id = -1, CurrentProductId = 1, RealDateTimeActivity = today },
                new Survey { Id = -2, CurrentProductId = 1, RealDateTimeActivity = today },
                new Survey { Id = -3, CurrentProductId = 2, RealDateTimeActivity = today },
                new Survey { Id = -4, CurrentProductId = 2, RealDateTimeActivity = today.AddDays(-1) });

            session.Execute($"tap {session.LineOf("[Info.png]")}");
            session.WaitFor("[Dashboard]");
            session.Execute($"tap {session.LineOf("[Dashboard]")}");
            var screen = session.WaitFor("== SurveyDashboardPage");

            Assert.Contains($"{today:d-MMM-yyyy}\n", screen);
            // Only today's surveys are counted: 3 completed, 2 for Red 20 (product 1) and 1 for
            // Red 10 (product 2). Yesterday's survey is left out.
            Assert.Matches("Completed\n +[0-9]+ 3\n", screen);
            Assert.Contains("- Red 20 | 2\n", screen);
            Assert.Contains("- Red 10 | 1\n", screen);
        }

        [Fact]
        public async Task OtpRefusedOnceIsSentAfterARefreshAndRefusedAgainAsksForTheNumberAgain()
        {
            using var session = await SignedIn();
            session.StartActivity("Tasting");
            // With two refusals, the send is refused, retried after a refresh and refused again,
            // so the app asks for the number again.
            session.Store.RefusedCalls = 2;
            ConfirmPhone(session);
            session.WaitFor("OTP could not be sent!");
            session.Execute("ok");
            // The phone entry, two lines below its label, is empty again (shown as _), and the
            // store has recorded no sent OTP.
            Assert.EndsWith(": _", session.Screen.Render().Split('\n')[session.WaitForLine("lblConsumerPhoneNumber") + 2]);
            Assert.Empty(session.Store.Rows("sentotp", null));

            // With one refusal, the retry after the refresh goes through.
            session.Store.RefusedCalls = 1;
            ConfirmPhone(session);
            // Polls for about 10 seconds in all, because the send finishes asynchronously.
            for (var i = 0; i < 100 && session.Store.Rows("sentotp", null).Count == 0; i++)
            {
                await Task.Delay(100);
            }

            // The store receives the typed 1712345678 with 880 in front of it.
            Assert.Equal("8801712345678", (string)session.Store.Rows("sentotp", null).Single()["phoneNo"]);
        }

        [Fact]
        public async Task ClosedActivityIsUploadedOnceAfterARefreshAndKeptWhileTheTokenIsRefused()
        {
            using var session = await SignedIn();
            session.StartActivity("Tasting");
            // With one refusal, the upload succeeds after a refresh, and the store gets the
            // activity and its survey once each.
            CloseActivity(session, 1);
            Assert.Single(session.Store.Rows("activity", null));
            Assert.Single(session.Store.Rows("survey", null));

            session.StartActivity("Tasting");
            // int.MaxValue refusals keep every call failing, so the second activity never reaches
            // the store.
            CloseActivity(session, int.MaxValue);
            session.Store.RefusedCalls = 0;
            Assert.Single(session.Store.Rows("activity", null));
            // Locally, only the second activity remains, and it is marked as not uploaded.
            Assert.False((await Database.GetRepository<Activity>().GetAllAsync()).Single().IsUploaded);
        }

        private static void ConfirmPhone(AppSession session)
        {
            // The phone entry sits two lines below its label.
            session.Execute($"type {session.WaitForLine("lblConsumerPhoneNumber") + 2} 1712345678");
            session.Execute($"tap {session.LineOf("[btnConfirm]")}");
        }

        /// <summary>
        /// Closes the activity from the interview's Info tab, the backend refusing that many calls from the save on.
        /// </summary>
        private static void CloseActivity(AppSession session, int refusedCalls)
        {
            session.Execute($"tap {session.WaitForLine("[Back]")}");
            session.Execute($"tap {session.WaitForLine("tab Info.png")}");
            session.Execute($"tap {session.WaitForLine("[btnCloseActivity]")}");
            session.Pick("phSelectAValue", "Weekly");
            // Set only now, so the calls before the save are answered normally.
            session.Store.RefusedCalls = refusedCalls;
            session.Execute($"tap {session.LineOf("[btnSave]")}");
            // Waits until the app is back where a new activity can be started.
            session.WaitFor("[Start activity]");
        }

        /// <summary>
        /// Resolved through DependencyResolver each time it is used.
        /// </summary>
        private static IDatabaseService Database => DependencyResolver.Current.Get<IDatabaseService>();

        /// <summary>
        /// Stores a visit to Kiosk Plaza as an interview done offline leaves it (InterviewService NewActivity,
        /// NewSurvey, CloseSurvey): the activity and its surveys under local ids, not uploaded.
        /// </summary>
        private static async Task StoreVisit(DateTimeOffset start, params Survey[] surveys)
        {
            // Every survey saved below points to this activity through ActivityId -1.
            await Database.GetRepository<Activity>().SaveAsync(new Activity
            {
                Id = -1, UpdatedId = -1, ActivityGuid = Guid.NewGuid(), ActivityTypeId = 1, UserId = 1, AccountId = 1,
                MunicipalityId = 1, DateActivity = start, StartTimeActivity = start,
                EndTimeActivity = new DateTimeOffset(1970, 1, 1, 1, 1, 1, TimeSpan.Zero)
            });
            foreach (var survey in surveys)
            {
                survey.ActivityId = -1;
                survey.SurveyGuid = Guid.NewGuid();
                // A survey without its own RealDateTimeActivity takes the visit start, which lets
                // the dashboard test date one survey yesterday.
                survey.RealDateTimeActivity = survey.RealDateTimeActivity == default ? start : survey.RealDateTimeActivity;
                await Database.GetRepository<Survey>().SaveAsync(survey);
            }
        }

        /// <summary>
        /// Signed in on the example data, with two products of its own.
        /// </summary>
        private static async Task<AppSession> SignedIn()
        {
            var data = JsonNode.Parse(AppSession.ExampleData);
            // Sets the product list to Red 20 (id 1) and Red 10 (id 2), the names the dashboard
            // lines show.
            data["product"] = JsonNode.Parse(
                "[{ \"id\": 1, \"lastUpdate\": \"2026-01-01T00:00:00Z\", \"delete\": false, \"code\": \"R20\", \"name\": \"Red 20\" }," +
                " { \"id\": 2, \"lastUpdate\": \"2026-01-01T00:00:00Z\", \"delete\": false, \"code\": \"R10\", \"name\": \"Red 10\" }]");
            // The session starts on the edited JSON, and the test signs in once the login page is
            // on screen.
            var session = await AppSession.Start(data.ToJsonString());
            session.WaitFor("== LoginPage");
            session.Login("ana", "secret");
            session.WaitFor("== MainPage");
            return session;
        }
    }
}
