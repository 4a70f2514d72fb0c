/*
 * Chooses the module a navigation actually reaches: an authenticated user gets the requested
 * module type, anyone else gets the login module type.
 */
using System;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Core.Filters;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Logic.Application.Login;

namespace Dorviro.Mobile.Logic.Filters
{
	public class AuthenticationFilter : INavigationFilter
	{
		private readonly IConfigurationService _configurationService;

		public AuthenticationFilter(IConfigurationService configurationService)
		{
			_configurationService = configurationService;
		}

		public Task<Type> NavigateTo<TModule>() where TModule : IModule
		{
			// Read on each call rather than cached in the constructor.
			if (_configurationService.IsAuthenticated)
			{
				return Task.FromResult(typeof(TModule));
			}
			return Task.FromResult(typeof(LoginModule));
		}
	}
}
