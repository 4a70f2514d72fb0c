/*
 * Sets up the signed-in main area of the app. When constructed, it shows an InitialPage without
 * animation. RegisterPages pairs each main page with its view model so navigation can resolve
 * them. InitializeModule then applies the custom theme, waits briefly and replaces the initial
 * page with MainPage.
 */
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Core.Services.IoC;
using Dorviro.Mobile.Infrastructure.Application;
using Dorviro.Mobile.Infrastructure.Attributes;
using Dorviro.Mobile.Logic.Application.Login;
using Dorviro.Mobile.Logic.Application.Main.Main;
using Dorviro.Mobile.Logic.Application.Main.Main.Account;
using Dorviro.Mobile.Logic.Application.Main.Main.SurveyData;
using Dorviro.Mobile.Logic.Application.Main.Main.SurveyDashboard;
using Dorviro.Mobile.Logic.Filters;
using Dorviro.Mobile.Logic.Application.Helpers;
using System.Threading.Tasks;
using Dorviro.Mobile.Logic.Services;

namespace Dorviro.Mobile.Logic.Application.Main
{
    [NavigationFilter(typeof(AuthenticationFilter), 100)]
    public class MainModule : BaseModule
    {
        public MainModule(IApplicationLoader applicationLoader, IDependencyResolver dependencyResolver, ThemeService themeService)
            : base(applicationLoader, dependencyResolver)
        {
            Navigation.PushAsync(new InitialPage(), false);
        }

        public override void RegisterPages()
        {
            // Each Register call binds a page type to the view model it is created with, so
            // NavigateToAsync<MainPage> below depends on this pairing.
            Register<MainPage, MainViewModel>();
            Register<AccountPage, AccountViewModel>();
            Register<SurveyDataPage, SurveyDataViewModel>();
            Register<SurveyDashboardPage, SurveyDashboardViewModel>();
        }

        public override async void InitializeModule()
        {
            Helpers.Resources.SetCustomAppTheme();
            // The 800 ms pause keeps the InitialPage on screen after the theme is applied and
            // before MainPage is shown.
            await Task.Delay(800);
            await NavigationService.NavigateToAsync<MainPage>(null, Core.Services.UI.NavigationMode.Skip, false);
        }
    }
}
