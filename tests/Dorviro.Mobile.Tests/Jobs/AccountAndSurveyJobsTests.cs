using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Dorviro.Mobile.Tests.Jobs
{
    public class AccountAndSurveyJobsTests
    {
        private static readonly string[] s_requiredMessages =
            { "Write a Code", "Write a Name", "Write an Address", "Write a municipality", "Write a region" };

        [Fact]
        public async Task NewAccountNeedsEachRequiredFieldThenReachesBackendAndAccountList()
        {
            using var session = await SignedIn();
            session.Execute($"tap {session.LineOf("[add.png]")}");
            var screen = session.WaitFor("== AccountPage");
            Assert.All(s_requiredMessages, message => Assert.Contains(message, screen));

            session.Execute($"tap {session.LineOf("[btnSave]")}");
            Assert.Contains("== AccountPage", session.Screen.Render());

            session.Execute($"type {session.LineOf("txtAccountCode")} A900");
            session.Execute($"type {session.LineOf("txtAccountName")} Kiosk Nuevo");
            session.Execute($"type {session.LineOf("lblAccountAddress")} Calle Sol 3");
            session.Execute($"pick {session.LineOf("txtMunicipalities")} 0");
            Assert.Equal(new[] { "Write a region" }, s_requiredMessages.Where(session.Screen.Render().Contains));
            session.Execute($"pick {session.LineOf("txtRegions")} 0");
            session.Execute($"pick {session.LineOf("txtClassifications")} 0");
            session.Execute($"tap {session.LineOf("[btnSave]")}");

            session.WaitFor("== MainPage");
            var posted = session.Store.Rows("account", null).Single(a => (string)a["code"] == "A900");
            Assert.Equal(("Kiosk Nuevo", 1, 1, 1), ((string)posted["name"], (int)posted["municipalityId"], (int)posted["regionId"], (int?)posted["classificationId"]));
            session.Execute($"pick {session.LineOf("txtMunicipalities")} 0");
            session.WaitFor("txtAccountName [0:Kiosk Nuevo 1:Kiosk Plaza]");
        }

        [Fact]
        public async Task NewAccountWithExistingCodeOrNameIsRefused()
        {
            using var session = await SignedIn();
            session.Execute($"tap {session.LineOf("[add.png]")}");
            session.WaitFor("== AccountPage");
            session.Execute($"type {session.LineOf("txtAccountCode")} A001");
            session.Execute($"type {session.LineOf("txtAccountName")} Kiosk Nuevo");
            session.Execute($"type {session.LineOf("lblAccountAddress")} Calle Sol 3");
            session.Execute($"pick {session.LineOf("txtMunicipalities")} 0");
            session.Execute($"pick {session.LineOf("txtRegions")} 0");

            session.Execute($"tap {session.LineOf("[btnSave]")}");
            session.WaitFor("The account code already exists");
            session.Execute("ok");
            session.WaitFor("== AccountPage");
            session.Execute($"type {session.LineOf("txtAccountCode")} A900");
            session.Execute($"type {session.LineOf("txtAccountName")} Kiosk Plaza");
            session.Execute($"tap {session.LineOf("[btnSave]")}");
            session.WaitFor("The account code already exists");

            Assert.Equal(2, session.Store.Rows("account", null).Count);
        }

        private static async Task<AppSession> SignedIn()
        {
            var session = await AppSession.Start();
            session.WaitFor("== LoginPage");
            session.Execute($"type {session.LineOf("Username")} ana");
            session.Execute($"type {session.LineOf("Password")} secret");
            session.Execute($"tap {session.LineOf("[Login]")}");
            session.WaitFor("== MainPage");
            return session;
        }
    }
}
