using System;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Remote.Services;
using Dorviro.Mobile.Storage.Core.Services;

namespace Dorviro.Mobile.Remote
{
    /// <summary>
    /// Registers the remote services with the app's container. The backend address comes from the
    /// platform's configuration (ConfigurationService.ServiceUrl), which Core's IConfigurationService
    /// does not carry, so the caller passes it.
    /// </summary>
    public static class Setup
    {
        public static void Initialize(Uri serviceUrl)
        {
            Bootstrap.RegisterSingleton<IHttpService>(
                resolver => new HttpService(serviceUrl, resolver.Get<IConfigurationService>()));

            Bootstrap.RegisterSingleton<IAuthenticationService>(
                resolver => new AuthenticationService(
                    resolver.Get<IHttpService>(),
                    resolver.Get<IConfigurationService>(),
                    resolver.Get<IDatabaseService>()));

            Bootstrap.RegisterSingleton<ISynchronizationService>(
                resolver => new SynchronizationService(
                    resolver.Get<IHttpService>(),
                    resolver.Get<IConfigurationService>(),
                    resolver.Get<IDatabaseService>()));
        }
    }
}
