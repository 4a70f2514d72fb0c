/*
 * Sets up the login module. The constructor pushes a placeholder page at once, RegisterPages pairs
 * the login and offline pages with their view models, and InitializeModule then navigates to the
 * login page.
 */
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Core.Services.IoC;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Infrastructure.Application;
using Dorviro.Mobile.Logic.Application.Login.Login;
using Dorviro.Mobile.Logic.Application.Login.Offline;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Login
{
    public class LoginModule : Infrastructure.Application.BaseModule
    {

        public LoginModule(IApplicationLoader applicationLoader, IDependencyResolver dependencyResolver) 
            : base(applicationLoader, dependencyResolver)
        {
            // Pushed without animation so a page is on screen from construction, before
            // InitializeModule can navigate to the login page.
            Navigation.PushAsync(new InitialPage(), false);
        }

        public override void RegisterPages()
        {
            Register<LoginPage, LoginViewModel>();
            Register<OfflinePage, OfflineViewModel>();
        }

        public override void InitializeModule()
        {
            NavigationService.NavigateToAsync<LoginPage>();
        }

    }
}
