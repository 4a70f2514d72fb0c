/*
 * Registers singleton factories with Bootstrap for the application loader, dependency resolver,
 * dialog service and diagnostic service, binding each Core interface to its Infrastructure
 * implementation.
 */
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.IoC;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Infrastructure.Application;
using Dorviro.Mobile.Infrastructure.Services.Common;
using Dorviro.Mobile.Infrastructure.Services.UI;

namespace Dorviro.Mobile.Infrastructure
{
    public static class Setup
    {
        public static void Initialize()
        {
            // The loader's factory ignores its resolver argument and passes
            // DependencyResolver.Current instead.
            Bootstrap.RegisterSingleton<IApplicationLoader>((resolver) => { return new ApplicationLoader(DependencyResolver.Current); });
            Bootstrap.RegisterSingleton<IDependencyResolver>((resolver) => { return new DependencyResolver(); });
            Bootstrap.RegisterSingleton<IDialogService>((resolver) => { return new DialogService(); });
            Bootstrap.RegisterSingleton<IDiagnosticService>((resolver) => { return new DiagnosticService(); });
        }
    }
}
