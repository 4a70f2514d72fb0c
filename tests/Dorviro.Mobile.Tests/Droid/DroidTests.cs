using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Dorviro.Host;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Droid.Renderers;
using Dorviro.Mobile.Droid.Services;
using Dorviro.Mobile.Droid.Views;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Logic.Application.Login.Login;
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
            public readonly List<string[]> Requests = new List<string[]>();

            public override void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
            {
                Requests.Add(permissions);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        class PageActivity : FormsAppCompatActivity
        {
            public Page Page;

            protected override void OnCreate(Bundle savedInstanceState)
            {
                Forms.Init(this, savedInstanceState);
                LoadApplication(new Xamarin.Forms.Application { MainPage = Page });
            }
        }

        readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public DroidTests()
        {
            Environment.SetEnvironmentVariable("DORVIRO_DATA_DIR", _folder);
            // Offline, the start needs no backend: it shows the login page at once.
            Environment.SetEnvironmentVariable("DORVIRO_NETWORK", "None");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DORVIRO_DATA_DIR", null);
            Environment.SetEnvironmentVariable("DORVIRO_NETWORK", null);
            HeadlessPlatform.Stop();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task StartShowsLoginPage()
        {
            HeadlessPlatform.Start(new MainActivity());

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
            Forms.Init(activity, null);
            var permissionService = new PermissionService();

            Assert.True(await permissionService.RequestPermissionsAsync(new[] { Permission.Camera }));
            Assert.True(await permissionService.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Location }));
            Assert.True(await permissionService.RequestPermissionsAsync(new[] { Permission.Location }));

            Assert.Equal(
                new[] { new[] { Android.Manifest.Permission.Camera }, new[] { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation } },
                activity.Requests);
        }

        [Fact]
        public void SliderRendererSetsValueFromProgress()
        {
            var slider = new DiscreteSlider { Minimum = 1, Maximum = 5 };
            HeadlessPlatform.Start(new PageActivity { Page = new ContentPage { Content = slider } });

            var seekBar = ((DiscreteSliderRenderer)HeadlessPlatform.GetRenderer(slider)).Control;
            seekBar.Progress = 2;

            Assert.Equal(4, seekBar.Max);
            Assert.Equal(3, slider.Value);
        }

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
