/*
 * Sets up the web player module: its constructor pushes an initial page, it registers
 * WebPlayerPage with WebPlayerViewModel, and navigating to the module forwards its argument to the
 * web player page.
 */
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Infrastructure.Application;
using Dorviro.Mobile.Logic.Application.Login;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Web
{
    public class WebModule : BaseModule
    {
        public WebModule()
        {
            this.Navigation.PushAsync(new InitialPage());
        }

        public override void OnNavigateToModule(Page page, object args)
        {
            NavigationService.NavigateToAsync<WebPlayerPage>(args).ConfigureAwait(false);
        }

        public override void InitializeModule()
        {
        }

        public override void RegisterPages()
        {
            // Pairs the page with its view model so that navigating to WebPlayerPage can use it.
            this.Register<WebPlayerPage, WebPlayerViewModel>();
        }
    }
}
