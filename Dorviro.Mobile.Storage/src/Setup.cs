/*
 * Registers the database service as a singleton built from the resolved configuration service, so
 * one connection and schema setup serve all callers.
 */
using Dorviro.Mobile.Storage.Core.Services;
using Dorviro.Mobile.Storage.Services;

namespace Dorviro.Mobile.Storage
{
    public static class Setup
    {
        public static void Initialize()
        {
            Dorviro.Mobile.Core.Bootstrap.RegisterSingleton<IDatabaseService>(
                (resolver) =>
                {
                    return new DatabaseService(resolver.Get<Dorviro.Mobile.Core.Services.IConfigurationService>());
                });
        }
    }
}
