using System.Threading.Tasks;
using Xunit;

namespace Dorviro.Mobile.Tests.Jobs
{
    public class LoginJobsTests
    {
        [Fact]
        public async Task OnlineLoginLeadsToMainPage()
        {
            using var session = await AppSession.Start();
            session.WaitFor("== LoginPage");

            session.Execute($"type {session.LineOf("Username")} ana");
            session.Execute($"type {session.LineOf("Password")} secret");
            session.Execute($"tap {session.LineOf("[Login]")}");

            session.WaitFor("== MainPage");
        }
    }
}
