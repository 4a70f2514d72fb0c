using System;
using System.Linq;
using System.Threading.Tasks;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Login;
using Dorviro.Mobile.Logic.Application.Login.Login;
using Dorviro.Mobile.Logic.Application.Login.Offline;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic
{
    /// <summary>
    /// The Forms application. The platform registers its services with Bootstrap before creating
    /// it; the constructor registers the parts' services and opens the login module.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// The settings downloaded by the last sync (the GeneralSettings row), read on each use;
        /// null before the first sync.
        /// </summary>
        public static GeneralSettings Configuration
        {
            get
            {
                var database = DependencyResolver.Current.Get<IDatabaseService>();
                return Task.Run(async () => await database.GetRepository<GeneralSettings>().GetAllAsync()).Result.FirstOrDefault();
            }
        }

        /// <summary>
        /// The interview tab's navigation page; the interview page sets it when it is built.
        /// </summary>
        public static NavigationPage SurveyNavigationPage { get; set; }

        public App()
        {
            InitializeComponent();

            Infrastructure.Setup.Initialize();
            Storage.Setup.Initialize();
            // The backend address comes from the platform's configuration service, registered before
            // the App is created.
            Remote.Setup.Initialize(((Services.ConfigurationService)DependencyResolver.Current.Get<IConfigurationService>()).ServiceUrl);
            Setup.Initialize();

            StartAsync();
        }

        /// <summary>
        /// Synchronises before the login page, so it has the settings and translations; when the
        /// backend fails, the offline page follows the login page and its Try Again synchronises again.
        /// Offline, the login page comes at once, for an offline sign-in.
        /// </summary>
        private async void StartAsync()
        {
            var synchronizationService = DependencyResolver.Current.Get<ISynchronizationService>();
            Exception failure = null;

            try
            {
                if (synchronizationService.isOnline())
                {
                    await synchronizationService.Synchronize();
                }
            }
            catch (Exception ex)
            {
                failure = ex;
                DependencyResolver.Current.Get<IDiagnosticService>().WriteException(ex);
            }

            await DependencyResolver.Current.Get<IApplicationLoader>().NavigateToModuleAsync<LoginModule>();

            if (failure != null)
            {
                LoginModule module = null;

                for (var i = 0; i < 100 && !((module = MainPage as LoginModule)?.CurrentPage is LoginPage); i++)
                {
                    await Task.Delay(50);
                }

                await module.NavigationService.NavigateToAsync<OfflinePage>();
            }
        }
    }
}
