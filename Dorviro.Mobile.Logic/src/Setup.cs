/*
 * Registers factories with the static Bootstrap container for the logic module's services,
 * filters, modules and view models, so each can later be built by type with its constructor
 * arguments pulled from the resolver. Initialize must run before anything here is resolved. Shared
 * services (interview, login, theme, OTP, translation) and the authentication filter go through
 * RegisterSingleton, while modules and view models go through Register. Initialize registers none
 * of the interface dependencies it requests (database, configuration, HTTP, authentication,
 * device, dialog and so on), so those must already be resolvable whenever one of these factories
 * runs.
 */
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Logic.Application.Activity;
using Dorviro.Mobile.Logic.Application.Activity.Activity;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Information;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.CigarreteAnimation;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.ImageGallery;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.TobaccoMix;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Multimedia;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Questionnarie;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Stock;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Video;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Web;
using Dorviro.Mobile.Logic.Application.Login;
using Dorviro.Mobile.Logic.Application.Login.Login;
using Dorviro.Mobile.Logic.Application.Login.Offline;
using Dorviro.Mobile.Logic.Application.Main;
using Dorviro.Mobile.Logic.Application.Main.Main;
using Dorviro.Mobile.Logic.Application.Main.Main.Account;
using Dorviro.Mobile.Logic.Application.Main.Main.Location;
using Dorviro.Mobile.Logic.Application.Main.Main.SurveyDashboard;
using Dorviro.Mobile.Logic.Application.Main.Main.SurveyData;
using Dorviro.Mobile.Logic.Application.Sync;
using Dorviro.Mobile.Logic.Application.Sync.Sync;
using Dorviro.Mobile.Logic.Filters;
using Dorviro.Mobile.Logic.Services;

namespace Dorviro.Mobile.Logic
{
    /// <summary>
    /// Main <see cref="Setup"/> class for the the logic module.
    /// </summary>
    public class Setup
    {
        #region Public Methods

        /// <summary>
        /// Each call only stores a lambda, and a lambda's body runs only when invoked, so a factory
        /// that requests a type registered further down, such as OTPViewModel asking for
        /// OTPService, still works as long as nothing is resolved before this method returns.
        /// </summary>
        public static void Initialize()
        {
            // InterviewService and OTPService take the same four dependencies in the same order:
            // database, configuration, HTTP and authentication.
            Bootstrap.RegisterSingleton<InterviewService>(
                resolver => new InterviewService(
                    resolver.Get<Storage.Core.Services.IDatabaseService>(),
                    resolver.Get<Core.Services.IConfigurationService>(),
                    resolver.Get<Remote.Core.Services.IHttpService>(),
                    resolver.Get<Remote.Core.Services.IAuthenticationService>()
                )
            );

            // LoginService, requested through resolver.Get by several view models below, is built
            // from configuration, database, authentication and the application loader; note that
            // its first two arguments are configuration then database, the reverse of
            // InterviewService.
            Bootstrap.RegisterSingleton<LoginService>(
                resolver => new LoginService(
                    resolver.Get<Core.Services.IConfigurationService>(),
                    resolver.Get<Storage.Core.Services.IDatabaseService>(),
                    resolver.Get<Remote.Core.Services.IAuthenticationService>(),
                    resolver.Get<Core.Application.IApplicationLoader>()
                )
            );

            // ThemeService is passed to MainModule and to the three product view models, so it
            // must be registered here before any of those are resolved.
            Bootstrap.RegisterSingleton<ThemeService>(
                resolver => new ThemeService(
                    resolver.Get<Storage.Core.Services.IDatabaseService>(),
                    resolver.Get<Core.Services.Platform.IDeviceService>(),
                    resolver.Get<Remote.Core.Services.ISynchronizationService>()
                )
            );

            // AuthenticationFilter needs only the configuration service and is registered through
            // RegisterSingleton.
            Bootstrap.RegisterSingleton<AuthenticationFilter>(
                resolver => new AuthenticationFilter(
                    resolver.Get<Core.Services.IConfigurationService>()
                )
            );

            // Unlike the other services in this method, this one is registered under the interface
            // type argument rather than its concrete class, so consumers must request
            // ITranslationService to get it.
            Bootstrap.RegisterSingleton<Core.Services.Common.ITranslationService>(
                resolver => new TranslationService(
                    resolver.Get<Storage.Core.Services.IDatabaseService>()
                )
            );

            // LoginModule, MainModule, SyncModule and ActivityModule are each given the
            // application loader and the dependency resolver itself, which they can use to resolve
            // further types later; MainModule also receives ThemeService.
            Bootstrap.Register<LoginModule>(
                resolver => new LoginModule(
                    resolver.Get<Core.Application.IApplicationLoader>(),
                    resolver.Get<Core.Services.IoC.IDependencyResolver>()
                )
            );

            // Depends on the LoginService registration above; the device and dialog services must
            // be resolvable from elsewhere.
            Bootstrap.Register<LoginViewModel>(
                resolver => new LoginViewModel(
                    resolver.Get<LoginService>(),
                    resolver.Get<Core.Services.Platform.IDeviceService>(),
                    resolver.Get<Core.Services.UI.IDialogService>()
                )
            );

            // The offline view model only needs the synchronization service.
            Bootstrap.Register<OfflineViewModel>(
                resolver => new OfflineViewModel(
                    resolver.Get<Remote.Core.Services.ISynchronizationService>()
                )
            );

            Bootstrap.Register<MainModule>(
                resolver => new MainModule(
                    resolver.Get<Core.Application.IApplicationLoader>(),
                    resolver.Get<Core.Services.IoC.IDependencyResolver>(),
                    resolver.Get<ThemeService>()
                )
            );

            // Account, survey data and survey dashboard view models share the dialog, HTTP and
            // authentication dependencies; Account adds the location service first.
            Bootstrap.Register<AccountViewModel>(
                resolver => new AccountViewModel(
                    resolver.Get<Core.Services.Platform.ILocationService>(),
                    resolver.Get<Core.Services.UI.IDialogService>(),
                    resolver.Get<Remote.Core.Services.IHttpService>(),
                    resolver.Get<Remote.Core.Services.IAuthenticationService>()
                )
            );

            // MainViewModel has the largest dependency list here, eight arguments, combining login
            // and interview services with permission, device, location, database and
            // synchronization services. ActivityInformation, Location and PlannedRoutes view
            // models each receive whatever resolver.Get returns for this type.
            Bootstrap.Register<MainViewModel>(
                resolver => new MainViewModel(
                    resolver.Get<LoginService>(),
                    resolver.Get<Core.Services.Platform.IPermissionService>(),
                    resolver.Get<Core.Services.UI.IDialogService>(),
                    resolver.Get<Core.Services.Platform.IDeviceService>(),
                    resolver.Get<Core.Services.Platform.ILocationService>(),
                    resolver.Get<InterviewService>(),
                    resolver.Get<Storage.Core.Services.IDatabaseService>(),
                    resolver.Get<Remote.Core.Services.ISynchronizationService>()
                )
            );

            // SyncModule gets the same two arguments as LoginModule and ActivityModule.
            Bootstrap.Register<SyncModule>(
                resolver => new SyncModule(
                    resolver.Get<Core.Application.IApplicationLoader>(),
                    resolver.Get<Core.Services.IoC.IDependencyResolver>()
                )
            );

            // SyncViewModel takes synchronization, permission, database and dialog services in
            // that order.
            Bootstrap.Register<SyncViewModel>(
                resolver => new SyncViewModel(
                    resolver.Get<Remote.Core.Services.ISynchronizationService>(),
                    resolver.Get<Core.Services.Platform.IPermissionService>(),
                    resolver.Get<Storage.Core.Services.IDatabaseService>(),
                    resolver.Get<Core.Services.UI.IDialogService>()
                )
            );

            // These two navigation view models, like VideoModule, WebModule, WebPlayerViewModel
            // and VideoPlayerViewModel, have parameterless factories and request nothing from the
            // resolver.
            Bootstrap.Register<SurveyStartPageViewModel>(
                resolver => new SurveyStartPageViewModel());

            Bootstrap.Register<InterviewNavigationViewModel>(
                resolver => new InterviewNavigationViewModel()
            );

            Bootstrap.Register<ActivityModule>(
                resolver => new ActivityModule(
                    resolver.Get<Core.Application.IApplicationLoader>(),
                    resolver.Get<Core.Services.IoC.IDependencyResolver>()
                )
            );

            Bootstrap.Register<VideoModule>(
                resolver => new VideoModule()
            );

            Bootstrap.Register<WebModule>(
                resolver => new WebModule()
            );

            // The view models from here through PlannedRoutesViewModel all take MainViewModel as
            // their first or only argument, so the MainViewModel registration must succeed for any
            // of them to be built.
            Bootstrap.Register<ActivityInformationViewModel>(
                resolver => new ActivityInformationViewModel(
                    resolver.Get<MainViewModel>(),
                    resolver.Get<Core.Services.Platform.ILocationService>(),
                    resolver.Get<Core.Services.UI.IDialogService>()
                )
            );

            Bootstrap.Register<LocationViewModel>(
                resolver => new LocationViewModel(
                    resolver.Get<MainViewModel>()
                )
            );

            Bootstrap.Register<PlannedRoutesViewModel>(
                resolver => new PlannedRoutesViewModel(
                    resolver.Get<MainViewModel>()
                )
            );

            // Same three dependencies, in the same order, as SurveyDashboardViewModel at the end
            // of this method.
            Bootstrap.Register<SurveyDataViewModel>(
                resolver => new SurveyDataViewModel(
                    resolver.Get<Core.Services.UI.IDialogService>(),
                    resolver.Get<Remote.Core.Services.IHttpService>(),
                    resolver.Get<Remote.Core.Services.IAuthenticationService>()
                )
            );

            // ActivityViewModel and MultimediaViewModel are the only registrations here that
            // request IPackageManager.
            Bootstrap.Register<ActivityViewModel>(
                resolver => new ActivityViewModel(
                    resolver.Get<InterviewService>(),
                    resolver.Get<Core.Services.UI.IDialogService>(),
                    resolver.Get<LoginService>(),
                    resolver.Get<Core.Services.Platform.IDeviceService>(),
                    resolver.Get<Core.Services.Platform.IPackageManager>(),
                    resolver.Get<Storage.Core.Services.IDatabaseService>()
                )
            );

            // InformationViewModel takes interview, login, dialog, device and database services.
            Bootstrap.Register<InformationViewModel>(
                resolver => new InformationViewModel(
                    resolver.Get<InterviewService>(),
                    resolver.Get<LoginService>(),
                    resolver.Get<Core.Services.UI.IDialogService>(),
                    resolver.Get<Core.Services.Platform.IDeviceService>(),
                    resolver.Get<Storage.Core.Services.IDatabaseService>()
                )
            );

            // InterviewProductViewModel is passed as the first argument to the tobacco mix, image
            // gallery and cigarette animation view models registered next.
            Bootstrap.Register<InterviewProductViewModel>(
                resolver => new InterviewProductViewModel(
                    resolver.Get<Core.Services.UI.IDialogService>(),
                    resolver.Get<Core.Services.Platform.IFileSystem>(),
                    resolver.Get<Storage.Core.Services.IDatabaseService>(),
                    resolver.Get<InterviewService>())
            );

            // The three product view model factories share one pattern: parent
            // InterviewProductViewModel, then file system, theme, dialog, database and interview
            // services in that order.
            Bootstrap.Register<ProductTobaccoMixViewModel>(
                resolver => new ProductTobaccoMixViewModel(
                    resolver.Get<InterviewProductViewModel>(),
                    resolver.Get<Core.Services.Platform.IFileSystem>(),
                    resolver.Get<ThemeService>(),
                    resolver.Get<Core.Services.UI.IDialogService>(),
                    resolver.Get<Storage.Core.Services.IDatabaseService>(),
                    resolver.Get<InterviewService>()
                )
            );

            // Same argument list as ProductTobaccoMixViewModel.
            Bootstrap.Register<ProductImageGalleryViewModel>(
                resolver => new ProductImageGalleryViewModel(
                    resolver.Get<InterviewProductViewModel>(),
                    resolver.Get<Core.Services.Platform.IFileSystem>(),
                    resolver.Get<ThemeService>(),
                    resolver.Get<Core.Services.UI.IDialogService>(),
                    resolver.Get<Storage.Core.Services.IDatabaseService>(),
                    resolver.Get<InterviewService>()
                )
            );

            // Same argument list as the other two product view models.
            Bootstrap.Register<ProductCigaretteAnimationViewModel>(
                resolver => new ProductCigaretteAnimationViewModel(
                    resolver.Get<InterviewProductViewModel>(),
                    resolver.Get<Core.Services.Platform.IFileSystem>(),
                    resolver.Get<ThemeService>(),
                    resolver.Get<Core.Services.UI.IDialogService>(),
                    resolver.Get<Storage.Core.Services.IDatabaseService>(),
                    resolver.Get<InterviewService>()
                )
            );

            Bootstrap.Register<WebPlayerViewModel>(
                resolver => new WebPlayerViewModel()
            );

            Bootstrap.Register<VideoPlayerViewModel>(
                resolver => new VideoPlayerViewModel()
            );

            // StockViewModel depends only on the dialog service.
            Bootstrap.Register<StockViewModel>(
                resolver => new StockViewModel(
                    resolver.Get<Core.Services.UI.IDialogService>()
                )
            );

            // QuestionnarieViewModel takes interview, dialog and database services.
            Bootstrap.Register<QuestionnarieViewModel>(
                resolver => new QuestionnarieViewModel(
                    resolver.Get<InterviewService>(),
                    resolver.Get<Core.Services.UI.IDialogService>(),
                    resolver.Get<Storage.Core.Services.IDatabaseService>()
                )
            );

            // MultimediaViewModel takes dialog, interview, package manager and database services.
            Bootstrap.Register<MultimediaViewModel>(
                resolver => new MultimediaViewModel(
                    resolver.Get<Core.Services.UI.IDialogService>(),
                    resolver.Get<InterviewService>(),
                    resolver.Get<Core.Services.Platform.IPackageManager>(),
                    resolver.Get<Storage.Core.Services.IDatabaseService>()
                )
            );

            // The first argument is always null and the last is a new empty List of strings, so
            // every OTPViewModel built through this registration starts with those values; only
            // LoginService and OTPService come from the resolver.
            Bootstrap.Register<OTPViewModel>(
                resolver => new OTPViewModel(
                    null,
                    resolver.Get<LoginService>(),
                    resolver.Get<OTPService>(),
                    new System.Collections.Generic.List<string>()
                )
            );

            // OTPService appears after the OTPViewModel factory that requests it; this works
            // because that factory body runs only when OTPViewModel is resolved.
            Bootstrap.RegisterSingleton<OTPService>(
                resolver => new OTPService(
                    resolver.Get<Storage.Core.Services.IDatabaseService>(),
                    resolver.Get<Core.Services.IConfigurationService>(),
                    resolver.Get<Remote.Core.Services.IHttpService>(),
                    resolver.Get<Remote.Core.Services.IAuthenticationService>()
                )
            );

            // Last registration in Initialize, built from dialog, HTTP and authentication services
            // like SurveyDataViewModel.
            Bootstrap.Register<SurveyDashboardViewModel>(
                            resolver => new SurveyDashboardViewModel(
                                resolver.Get<Core.Services.UI.IDialogService>(),
                                resolver.Get<Remote.Core.Services.IHttpService>(),
                                resolver.Get<Remote.Core.Services.IAuthenticationService>()
                            )
                        );
        }

        #endregion
    }
}
