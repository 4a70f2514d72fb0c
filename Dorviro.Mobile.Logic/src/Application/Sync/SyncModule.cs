/*
 * Sets up the sync area: tagged with the authentication navigation filter, the module pairs the
 * sync page with its view model and, on each navigation to the module, forwards the arguments to
 * the sync page.
 */
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Core.Services.IoC;
using Dorviro.Mobile.Infrastructure.Application;
using Dorviro.Mobile.Infrastructure.Attributes;
using Dorviro.Mobile.Logic.Application.Login;
using Dorviro.Mobile.Logic.Application.Sync.Sync;
using Dorviro.Mobile.Logic.Filters;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Sync
{
	[NavigationFilter(typeof(AuthenticationFilter))]
	public class SyncModule : BaseModule
	{
		public SyncModule(IApplicationLoader applicationLoader, IDependencyResolver dependencyResolver) : base(applicationLoader, dependencyResolver)
		{
			// Pushed without animation when the module is constructed.
			Navigation.PushAsync(new InitialPage(), false);
		}

		public override void OnNavigateToModule(Page page, object args)
		{
			NavigationService.NavigateToAsync<SyncPage>(args);
		}

		public override void RegisterPages()
		{
			Register<SyncPage, SyncViewModel>();
		}

		public override void InitializeModule()
		{

		}
	}
}
