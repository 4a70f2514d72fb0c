/*
 * Drives module navigation through IApplicationLoader and page navigation through each module's
 * NavigationService. Test modules, the translation service and the view model write to a shared
 * static Log, so the tests can check what was called and in what order. The constructor resets the
 * Forms application and runs Setup.Initialize. It then registers the test translation service, the
 * view model, both filters and every module through Bootstrap, takes the loader from
 * DependencyResolver and clears the log. Filters are attached to modules by attribute and
 * registered in the same way as the modules.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Dorviro.Host;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Filters;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Infrastructure;
using Dorviro.Mobile.Infrastructure.Application;
using Dorviro.Mobile.Infrastructure.Attributes;
using Dorviro.Mobile.Infrastructure.Behaviors;
using Dorviro.Mobile.Infrastructure.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace Dorviro.Mobile.Tests.Infrastructure
{
    /// <summary>
    /// Module and page navigation through ApplicationLoader, BaseModule, NavigationService and
    /// PageBuilderService on the headless Forms platform, started as MainActivity starts it.
    /// </summary>
    public class NavigationTests
    {
        /// <summary>
        /// The list is static, so every test in the class shares it; the constructor clears it
        /// after setup.
        /// </summary>
        static readonly List<string> Log = new List<string>();

        class Translations : ITranslationService
        {
            /// <summary>
            /// Each key is returned as its own translation.
            /// </summary>
            public string this[string key] => key;

            public Task Initialize(string screenKey)
            {
                // Records the screen key it is given; the last test expects Test, from
                // PageViewModel's ScreenKey.
                Log.Add("translations " + screenKey);
                return Task.CompletedTask;
            }
        }

        class StartPage : ContentPage { }

        class FirstPage : ContentPage { }

        [ScreenKey("Test")]
        class PageViewModel : BasePageViewModel
        {
            public override Task InitializeAsync()
            {
                Log.Add("initialize");
                return Task.CompletedTask;
            }

            public override Task OnNavigatedAsync(object parameter)
            {
                Log.Add("navigated " + parameter);
                return Task.CompletedTask;
            }
        }

        class Module : BaseModule
        {
            public Module()
            {
                // As the app's modules do, the start page is there from construction.
                Navigation.PushAsync(new StartPage(), false);
            }

            public override void RegisterPages()
            {
                // Maps FirstPage to PageViewModel, so NavigateToAsync<FirstPage> builds the page
                // with this view model.
                Register<FirstPage, PageViewModel>();
            }

            public override void InitializeModule() { }

            public override Task CleanupAsync()
            {
                // Logs the concrete type, so cleanups of ModuleA, ModuleB and ModuleC show up by
                // name.
                Log.Add("cleanup " + GetType().Name);
                return base.CleanupAsync();
            }
        }

        class ModuleA : Module { }

        class ModuleB : Module { }

        class ModuleC : Module { }

        class Cancel : INavigationFilter
        {
            /// <summary>
            /// A null target type cancels the navigation, as the first test shows.
            /// </summary>
            public Task<Type> NavigateTo<TModule>() where TModule : IModule => Task.FromResult<Type>(null);
        }

        class RedirectToB : INavigationFilter
        {
            /// <summary>
            /// Returning another module type sends the navigation to that module instead.
            /// </summary>
            public Task<Type> NavigateTo<TModule>() where TModule : IModule => Task.FromResult(typeof(ModuleB));
        }

        [NavigationFilter(typeof(Cancel))]
        class Guarded : Module { }

        [NavigationFilter(typeof(RedirectToB))]
        class Redirected : Module { }

        class AppActivity : FormsAppCompatActivity
        {
            protected override void OnCreate(Android.OS.Bundle savedInstanceState)
            {
                Forms.Init(this, savedInstanceState);
                LoadApplication(new Application());
            }
        }

        readonly IApplicationLoader _loader;

        public NavigationTests()
        {
            // Forms is given an activity before any pages are made, and each test instance gets a
            // fresh Application.Current.
            Forms.Init(new Activity(), null);
            Application.Current = new Application();
            Setup.Initialize();
            Bootstrap.Register<ITranslationService>(r => new Translations());
            Bootstrap.Register(r => new PageViewModel());
            Bootstrap.Register(r => new Cancel());
            Bootstrap.Register(r => new RedirectToB());
            Bootstrap.Register(r => new ModuleA());
            Bootstrap.Register(r => new ModuleB());
            Bootstrap.Register(r => new ModuleC());
            Bootstrap.Register(r => new Guarded());
            Bootstrap.Register(r => new Redirected());

            // The loader is resolved only after all the registrations are done.
            _loader = DependencyResolver.Current.Get<IApplicationLoader>();
            // The log is cleared last, so nothing from setup reaches the assertions.
            Log.Clear();
        }

        [Fact]
        public async Task AFilterCancelsOrRedirectsTheNavigation()
        {
            await _loader.NavigateToModuleAsync<ModuleA>();

            await _loader.NavigateToModuleAsync<Guarded>();
            // Guarded's filter cancels, so ModuleA stays the main page.
            Assert.IsType<ModuleA>(Application.Current.MainPage);

            await _loader.NavigateToModuleAsync<Redirected>();
            // Redirected's filter returns ModuleB, which is shown in its place.
            Assert.IsType<ModuleB>(Application.Current.MainPage);
        }

        [Fact]
        public async Task NewReplacesTheTopModuleAndCleanEmptiesTheStack()
        {
            await _loader.NavigateToModuleAsync<ModuleA>();
            await _loader.NavigateToModuleAsync<ModuleB>(null, NavigationMode.Forward);
            await _loader.NavigateToModuleAsync<ModuleC>();
            // Forward keeps ModuleA underneath ModuleB. The default mode then replaces the top
            // module, so only ModuleB is cleaned up.
            Assert.Equal(new[] { "cleanup ModuleB" }, Log);

            await _loader.NavigateToModuleAsync<ModuleB>(null, NavigationMode.Clean);
            // Clean cleans every module left on the stack from the top down, ModuleC and then
            // ModuleA, before the new ModuleB is shown.
            Assert.Equal(new[] { "cleanup ModuleB", "cleanup ModuleC", "cleanup ModuleA" }, Log);

            // Nothing is left under the new module to go back to.
            await _loader.GoBackAsync();
            Assert.IsType<ModuleB>(Application.Current.MainPage);
        }

        [Fact]
        public async Task ANavigationFromAnotherThreadIsDoneWhenItReturns()
        {
            // Starts a headless platform that gives Device.BeginInvokeOnMainThread a main thread
            // to run on.
            HeadlessPlatform.Start(new AppActivity());
            try
            {
                // The main thread is busy for a moment when the navigations are asked for.
                Device.BeginInvokeOnMainThread(() => Thread.Sleep(300));
                // The await must not return before the main thread has carried out the navigation,
                // or the assertion below would see the old page.
                await _loader.NavigateToModuleAsync<ModuleA>();
                Assert.IsType<ModuleA>(Application.Current.MainPage);

                await _loader.NavigateToModuleAsync<ModuleB>(null, NavigationMode.Forward);
                await _loader.GoBackAsync();
                Assert.IsType<ModuleA>(Application.Current.MainPage);
            }
            finally
            {
                HeadlessPlatform.Stop();
            }
        }

        [Fact]
        public void AMaskedEntryWithoutMaskKeepsAnyText()
        {
            // No mask is set on the behavior.
            var entry = new Entry { Behaviors = { new MaskedBehavior() } };

            entry.Text = "abc";

            Assert.Equal("abc", entry.Text);
        }

        [Fact]
        public async Task GoingBackPopsAPageThenReturnsToThePreviousModule()
        {
            await _loader.NavigateToModuleAsync<ModuleA>();
            await _loader.NavigateToModuleAsync<ModuleB>(null, NavigationMode.Forward);
            // The module itself is the main page, and its NavigationService moves between pages
            // inside it.
            var module = (ModuleB)Application.Current.MainPage;
            await module.NavigationService.NavigateToAsync<FirstPage>();

            await module.NavigationService.GoBackAsync();
            Assert.IsType<StartPage>(module.CurrentPage);
            // The first back pops FirstPage, leaving the module's start page on top and the module
            // in place.
            Assert.Same(module, Application.Current.MainPage);

            await module.NavigationService.GoBackAsync();
            Assert.IsType<ModuleA>(Application.Current.MainPage);
            // With only the start page left, going back leaves the module: ModuleA returns and
            // ModuleB is cleaned up.
            Assert.Equal("cleanup ModuleB", Log[Log.Count - 1]);
        }

        [Fact]
        public async Task APageIsBuiltWithItsViewModelWhichIsInitializedThenGivenTheArguments()
        {
            await _loader.NavigateToModuleAsync<ModuleA>();
            var module = (ModuleA)Application.Current.MainPage;

            // "args" is the navigation parameter, passed on to the view model's OnNavigatedAsync.
            await module.NavigationService.NavigateToAsync<FirstPage>("args");

            var viewModel = Assert.IsType<PageViewModel>(module.CurrentPage.BindingContext);
            // The view model is given the NavigationService of the module that built its page.
            Assert.Same(module.NavigationService, viewModel.NavigationService);
            // The order is checked: translations for the screen key first, then InitializeAsync,
            // then OnNavigatedAsync with the argument.
            Assert.Equal(new[] { "translations Test", "initialize", "navigated args" }, Log);
        }
    }
}
