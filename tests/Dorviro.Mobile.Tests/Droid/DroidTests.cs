/*
 * Runs the app's Android code on a headless platform: the start sequence reaching the login page,
 * PermissionService requests going through MainActivity's permission callback,
 * DiscreteSliderRenderer's mapping between SeekBar progress and slider value, and
 * AndroidDownloader against a refused port and a local TCP listener. The constructor points the
 * app at a fresh temporary folder and an offline network through environment variables. Dispose
 * clears both variables, stops the headless platform and deletes the folder. Subclassed activities
 * record the permission requests, deny them, or host a given page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Android.OS;
using Dorviro.Host;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Droid.Renderers;
using Dorviro.Mobile.Droid.Services;
using Dorviro.Mobile.Droid.Views;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Logic.Application.Login.Login;
using Dorviro.Mobile.Remote.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using AndroidPermission = Android.Content.PM.Permission;

namespace Dorviro.Mobile.Tests.Droid
{
    public class DroidTests : IDisposable
    {
        /// <summary>
        /// Records the permissions Android is asked for.
        /// </summary>
        class RecordingActivity : MainActivity
        {
            /// <summary>
            /// Holds one entry per callback, the Android permission names of that request, in the
            /// order the callbacks came.
            /// </summary>
            public readonly List<string[]> Requests = new List<string[]>();

            public override void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
            {
                Requests.Add(permissions);
                // The base call keeps MainActivity's handling of the result; this class only adds
                // the recording.
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        /// <summary>
        /// Answers every permission request as if the user had tapped Deny.
        /// </summary>
        class DenyingActivity : MainActivity
        {
            public override void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
            {
                // Every grant result is replaced with Denied, one per requested permission, before
                // MainActivity handles it.
                base.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => AndroidPermission.Denied).ToArray());
            }
        }

        class PageActivity : FormsAppCompatActivity
        {
            /// <summary>
            /// Set this before the activity starts, because OnCreate loads an application whose
            /// MainPage is this page.
            /// </summary>
            public Page Page;

            protected override void OnCreate(Bundle savedInstanceState)
            {
                Forms.Init(this, savedInstanceState);
                LoadApplication(new Xamarin.Forms.Application { MainPage = Page });
            }
        }

        /// <summary>
        /// Each test gets a new empty temporary folder, since xUnit creates one instance of the
        /// class per test.
        /// </summary>
        readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public DroidTests()
        {
            // Set in the constructor, so it is in place before a test starts the app; Dispose
            // clears it again.
            Environment.SetEnvironmentVariable("DORVIRO_DATA_DIR", _folder);
            // Offline, the start needs no backend: it shows the login page at once.
            Environment.SetEnvironmentVariable("DORVIRO_NETWORK", "None");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DORVIRO_DATA_DIR", null);
            Environment.SetEnvironmentVariable("DORVIRO_NETWORK", null);
            // Stops any headless platform a test started before its folder is deleted.
            HeadlessPlatform.Stop();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task StartShowsLoginPage()
        {
            HeadlessPlatform.Start(new MainActivity());

            // Polls every 100 ms for about 10 seconds in all, because the start reaches the login
            // page asynchronously.
            for (var i = 0; i < 100 && !(CurrentPage() is LoginPage); i++)
            {
                await Task.Delay(100);
            }

            Assert.IsType<LoginPage>(CurrentPage());
        }

        [Fact]
        public async Task PermissionsAreAskedOnlyWhenNotGranted()
        {
            var activity = new RecordingActivity();
            // Requests made after this point reach the recording activity.
            Forms.Init(activity, null);
            var permissionService = new PermissionService();

            Assert.True(await permissionService.RequestPermissionsAsync(new[] { Permission.Camera }));
            Assert.True(await permissionService.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Location }));
            Assert.True(await permissionService.RequestPermissionsAsync(new[] { Permission.Location }));

            // Camera is asked for only once. The second call asks just for location, which becomes
            // the coarse and fine location permissions. The third call asks for nothing, so only
            // two requests are recorded.
            Assert.Equal(
                new[] { new[] { Android.Manifest.Permission.Camera }, new[] { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation } },
                activity.Requests);
        }

        [Fact]
        public async Task PermissionRequestsMadeTogetherBothCompleteWithTheUsersAnswer()
        {
            Forms.Init(new RecordingActivity(), null);
            var permissionService = new PermissionService();

            var camera = permissionService.RequestPermissionsAsync(new[] { Permission.Camera });
            var location = permissionService.RequestPermissionsAsync(new[] { Permission.Location });
            // Both requests are pending at the same time and both must complete true. WaitAsync
            // fails the test after 5 seconds instead of hanging if one of them is lost.
            Assert.Equal(new[] { true, true }, await Task.WhenAll(camera, location).WaitAsync(TimeSpan.FromSeconds(5)));

            Forms.Init(new DenyingActivity(), null);
            // A new service, working through the denying activity, reports false when the answer
            // is Deny.
            Assert.False(await new PermissionService().RequestPermissionsAsync(new[] { Permission.Camera }));
        }

        [Fact]
        public void SliderRendererSetsValueFromProgress()
        {
            // Minimum 1 and Maximum 5 give a SeekBar running from 0 to 4, with progress counting
            // steps from Minimum.
            var slider = new DiscreteSlider { Minimum = 1, Maximum = 5 };
            HeadlessPlatform.Start(new PageActivity { Page = new ContentPage { Content = slider } });

            var seekBar = ((DiscreteSliderRenderer)HeadlessPlatform.GetRenderer(slider)).Control;
            // Progress 2 maps to Value 1 + 2 = 3.
            seekBar.Progress = 2;

            Assert.Equal(4, seekBar.Max);
            Assert.Equal(3, slider.Value);
        }

        [Fact]
        public void SliderRendererSetsProgressFromValueLessMinimum()
        {
            var slider = new DiscreteSlider { Minimum = 1, Maximum = 5, Value = 3 };
            HeadlessPlatform.Start(new PageActivity { Page = new ContentPage { Content = slider } });

            var seekBar = ((DiscreteSliderRenderer)HeadlessPlatform.GetRenderer(slider)).Control;
            // Value 3 less Minimum 1 gives progress 2. Setting Value to 4 then gives progress 3,
            // and the round trip leaves Value at 4.
            Assert.Equal(2, seekBar.Progress);

            slider.Value = 4;
            Assert.Equal(3, seekBar.Progress);
            Assert.Equal(4, slider.Value);
        }

        [Fact]
        public async Task FailedDownloadIsReportedAndBackgroundDownloadAsksForTheGivenUrl()
        {
            var downloader = new AndroidDownloader();
            var reported = new TaskCompletionSource<DownloadEventArgs>();
            downloader.OnFileDownloaded += (sender, e) => reported.TrySetResult(e);
            // The temporary folder starts empty, so this file exists only if a download writes it.
            var file = Path.Combine(_folder, "files", "a.png");

            // Nothing listens on port 1, so the download fails.
            await downloader.DownloadFileAsync("http://127.0.0.1:1/a.png", file);
            // The event is raised on failure too, with FileSaved false.
            Assert.False((await reported.Task).FileSaved);
            Assert.False(File.Exists(file));

            // Port 0 lets the system choose a free port, which is read back from the local
            // endpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            reported = new TaskCompletionSource<DownloadEventArgs>();
            // DownloadFile does not wait for the download, so the test can act as the server on
            // the connection it accepts.
            downloader.DownloadFile($"http://127.0.0.1:{port}/a.png", file);
            using (var client = await listener.AcceptTcpClientAsync())
            {
                var stream = client.GetStream();
                // Only the request line is read. The reply sends a 2-byte body and closes the
                // connection, so the client can see where the response ends.
                var requestLine = new StreamReader(stream).ReadLine();
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok"));
                Assert.Equal("GET /a.png HTTP/1.1", requestLine);
            }
            listener.Stop();

            // The completion event arrives after the server side has closed; the 5-second limit
            // stops a lost event from hanging the test.
            var done = await reported.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(file, done.FilePath);
            Assert.True(done.FileSaved);
        }

        /// <summary>
        /// Takes the top modal page if there is one, otherwise the main page, then walks down
        /// through page containers to their current page, so it returns the page actually on
        /// screen.
        /// </summary>
        static Page CurrentPage()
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
}
