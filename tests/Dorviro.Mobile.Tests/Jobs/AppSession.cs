using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Dorviro.Host;
using Dorviro.Mobile.Droid.Views;
using Dorviro.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Dorviro.Mobile.Tests.Jobs
{
    /// <summary>
    /// A job as a user does it: the backend stand-in on a free loopback port with a data file, the app started
    /// as Android would (MainActivity) with its own data folder and settings pointing at that port, and the
    /// terminal screen to see and use it.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private static readonly string s_repository = FindRepository();
        private static bool s_popupsAttached;

        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private WebApplication _server;
        private int _port;

        /// <summary>
        /// The app's data folder (DORVIRO_DATA_DIR).
        /// </summary>
        public string DataFolder => Path.Combine(_folder, "app");

        public TerminalScreen Screen { get; private set; }

        /// <summary>
        /// What the backend stand-in holds: the data file's rows and what the app sent.
        /// </summary>
        public Store Store => _server.Services.GetRequiredService<Store>();

        /// <summary>
        /// The example data file of the backend stand-in (stubs/Server/example-data.json), as text.
        /// </summary>
        public static string ExampleData => File.ReadAllText(Path.Combine(s_repository, "stubs", "Server", "example-data.json"));

        /// <summary>
        /// Starts the backend stand-in with the data (the example data when null), then the app; network "None"
        /// starts the device offline. The server's files folder is the example one.
        /// </summary>
        public static async Task<AppSession> Start(string dataFileJson = null, string network = null)
        {
            var session = new AppSession();
            File.WriteAllText(Path.Combine(session._folder, "data.json"), dataFileJson ?? ExampleData);
            Directory.CreateSymbolicLink(Path.Combine(session._folder, "files"), Path.Combine(s_repository, "stubs", "Server", "files"));
            await session.StartServer();
            session.StartApp(network);
            return session;
        }

        /// <summary>
        /// Starts the app again on the same data folder (a later start of the device), e.g. with another network.
        /// </summary>
        public void StartApp(string network = null)
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(Path.Combine(DataFolder, "settings.json"), $"{{ \"ServiceUrl\": \"http://127.0.0.1:{_port}/\" }}");
            Environment.SetEnvironmentVariable("DORVIRO_DATA_DIR", DataFolder);
            Environment.SetEnvironmentVariable("DORVIRO_NETWORK", network);

            // What an earlier session left open is gone with its device.
            while (HeadlessPlatform.PendingAlert != null)
            {
                HeadlessPlatform.AnswerAlert(false);
            }

            PopupNavigation.Instance.PopAllAsync().Wait();
            if (!s_popupsAttached)
            {
                s_popupsAttached = true;
                PopupNavigation.Instance.Pushed += (sender, popup) => HeadlessPlatform.AttachPopup(popup);
                PopupNavigation.Instance.Popped += (sender, popup) => HeadlessPlatform.DetachPopup(popup);
            }

            HeadlessPlatform.Start(new MainActivity());
            Screen = new TerminalScreen(Xamarin.Forms.Application.Current, () => PopupNavigation.Instance.PopupStack, () => PopupNavigation.Instance.PopAsync());
        }

        /// <summary>
        /// The page shown (the top modal page, else the main page's current page), not a popup.
        /// </summary>
        public Page CurrentPage
        {
            get
            {
                var modalStack = Xamarin.Forms.Application.Current.NavigationProxy.ModalStack;
                var page = modalStack.Count > 0 ? modalStack[modalStack.Count - 1] : Xamarin.Forms.Application.Current.MainPage;
                while (page is IPageContainer<Page> container)
                {
                    page = container.CurrentPage;
                }

                return page;
            }
        }

        /// <summary>
        /// Waits until the screen shows the text (a header such as "== LoginPage" or any line); returns the screen.
        /// </summary>
        public string WaitFor(string text, int seconds = 20)
        {
            var screen = string.Empty;
            for (var i = 0; i < seconds * 10; i++)
            {
                try
                {
                    screen = Screen.Render();
                }
                catch (Exception)
                {
                    // The app is changing its pages; the next look shows them.
                }

                if (screen.Contains(text))
                {
                    return screen;
                }

                Thread.Sleep(100);
            }

            throw new TimeoutException($"\"{text}\" not shown; the screen is:\n{screen}");
        }

        /// <summary>
        /// Waits until a screen line holds the text; returns its number.
        /// </summary>
        public int WaitForLine(string text, int seconds = 20)
        {
            WaitFor(text, seconds);
            return LineOf(text);
        }

        /// <summary>
        /// Waits for the picker line holding the text and the choice shown as "i:choice", then picks that choice.
        /// </summary>
        public void Pick(string text, string choice)
        {
            var pattern = @"(?m)^\s*(\d+) (?=.*" + Regex.Escape(text) + @").*?\b(\d+):" + Regex.Escape(choice) + @"\*?[ \]]";
            var stopAt = DateTime.Now.AddSeconds(20);
            Match match;
            while (!(match = Regex.Match(Screen.Render(), pattern)).Success && DateTime.Now < stopAt)
            {
                Thread.Sleep(100);
            }

            Execute($"pick {match.Groups[1].Value} {match.Groups[2].Value}");
        }

        /// <summary>
        /// The number of the first screen line holding the text.
        /// </summary>
        public int LineOf(string text)
        {
            var line = Screen.Render().Split('\n').FirstOrDefault(l => l.Length > 4 && l.Substring(4).Contains(text));
            return line != null ? int.Parse(line.Substring(0, 3)) : throw new ArgumentException($"No line holds \"{text}\":\n{Screen.Render()}");
        }

        /// <summary>
        /// Starts an activity of the type at the example data's Kiosk Plaza account in Centro, from the main page.
        /// </summary>
        public void StartActivity(string activityType)
        {
            Pick("Activity type", activityType);
            Pick("City", "Centro");
            Pick("Account", "Kiosk Plaza");
            Execute($"tap {LineOf("[Start activity]")}");
        }

        /// <summary>
        /// Types the username and password on the login page and taps Login.
        /// </summary>
        public void Login(string username, string password)
        {
            Execute($"type {WaitForLine("Username")} {username}");
            Execute($"type {LineOf("Password")} {password}");
            Execute($"tap {LineOf("[Login]")}");
        }

        /// <summary>
        /// Carries out a terminal command (tap N, type N text, pick N i, back, ok, cancel) on the lines last shown (by
        /// LineOf, WaitFor...), so a number refers to the line that was found even when the app has changed the screen since.
        /// </summary>
        public void Execute(string commandLine)
        {
            Screen.Execute(commandLine);
        }

        /// <summary>
        /// Starts the backend stand-in on the session's port (a free one the first time) with the data file as it was
        /// at the start: what the app sent before is gone.
        /// </summary>
        public async Task StartServer()
        {
            _server = Program.Build(Path.Combine(_folder, "data.json"), _port);
            await _server.StartAsync();
            _port = new Uri(_server.Urls.First()).Port;
        }

        /// <summary>
        /// The backend fails: nothing answers on its port.
        /// </summary>
        public async Task StopServer()
        {
            await _server.StopAsync();
            await _server.DisposeAsync();
        }

        public void Dispose()
        {
            HeadlessPlatform.Stop();
            _server.DisposeAsync().AsTask().Wait();
            Environment.SetEnvironmentVariable("DORVIRO_DATA_DIR", null);
            Environment.SetEnvironmentVariable("DORVIRO_NETWORK", null);
            Directory.Delete(_folder, true);
        }

        private static string FindRepository()
        {
            var folder = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "Dorviro.Mobile.sln")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }

            return folder;
        }
    }
}
