/*
 * View model for a popup that shows the user's name and app version and offers log off, survey
 * data, survey dashboard, sync and back actions. The constructor fills the displayed values once,
 * from the interview service and the device service. Each action awaits its own work and then
 * dismisses popups through PopupNavigation. Log off first checks the database for surveys not yet
 * exported and asks for confirmation only when at least one exists.
 */
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Main.Main.SurveyData;
using Dorviro.Mobile.Logic.Application.Main.Main.SurveyDashboard;
using Dorviro.Mobile.Logic.Application.Sync;
using Dorviro.Mobile.Storage.Core.Services;
using Rg.Plugins.Popup.Services;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main
{
    using Dorviro.Mobile.Logic.Services;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class InfoViewModel : BindableViewModel
    {
        #region variables

        public IDialogService _dialogService;
        private string _userDisplayName;
        private string _appVersion;
        protected InterviewService _interviewService;
        private readonly LoginService _loginService;

        #endregion variables

        #region properties

        public ThemeService Theme { get; set; }
        public ITranslationService T { get; set; }

        protected IDatabaseService Database { get; set; }

        protected INavigationService NavigationService { get; set; }
        #endregion properties

        #region commands

        /// <summary>
        /// These expression-bodied properties build a new AsyncRelayCommand each time a binding
        /// reads them, so no command instance is shared between reads.
        /// </summary>
        public ICommand LogOffCommand => new AsyncRelayCommand(OnLogOffAsync, () => true, this);
        public ICommand ShowSurveyDataCommand => new AsyncRelayCommand(OnShowSurveyDataAsync, () => true, this);
        public ICommand ShowSurveyDashboardCommand => new AsyncRelayCommand(OnShowSurveyDashboardAsync, () => true, this);
        /// <summary>
        /// Can-execute asks the login service for a connection, so sync is only offered while it
        /// reports one.
        /// </summary>
        public ICommand SyncCommand => new AsyncRelayCommand(OnSyncAsync, () => _loginService.HasConnection(), this);
        public ICommand BackCommand => new AsyncRelayCommand(OnBackAsync, () => true, this);

        #endregion commands

        #region bindings

        /// <summary>
        /// The setter raises PropertyChanged even when the new value equals the old one.
        /// </summary>
        public string UserDisplayName
        {
            get => _userDisplayName;
            set
            {
                _userDisplayName = value;
                OnPropertyChanged(nameof(UserDisplayName));
            }
        }

        public string AppVersion
        {
            get => _appVersion;
            set
            {
                _appVersion = value;
                OnPropertyChanged(nameof(AppVersion));
            }
        }


        #endregion bindings

        /// <summary>
        /// Services not passed as parameters come from DependencyResolver. Translations are
        /// initialized with a key before any T[...] lookup in this class, and the display name and
        /// version are read once here and not refreshed later.
        /// </summary>
        public InfoViewModel(LoginService loginService, INavigationService navigationService, IDeviceService deviceService)
        {
            Theme = DependencyResolver.Current.Get<ThemeService>();
            T = DependencyResolver.Current.Get<ITranslationService>();
            T.Initialize("CloseActivityPopup");
            _interviewService = DependencyResolver.Current.Get<InterviewService>();
            _dialogService = DependencyResolver.Current.Get<IDialogService>();
            UserDisplayName = _interviewService.UserDisplayName;
            _loginService = loginService;
            AppVersion = deviceService.GetVersion();
            NavigationService = navigationService;
            Database = DependencyResolver.Current.Get<IDatabaseService>();
        }

        #region methods

        public async Task OnLogOffAsync()
        {
            // Reads at most 10000 surveys, starting at offset 0, keeping only those whose
            // DataAlreadyExported flag is false.
            var allSurveys = await Database.GetRepository<Survey>().GetAllAsync(10000, 0, o => o.DataAlreadyExported == false);

            // A null result or an empty result both skip the dialog and take the direct log-off
            // path below.
            if (allSurveys != null && allSurveys.Count() > 0)
            {
                // The first callback logs off and closes every popup. The second callback closes
                // only the topmost popup.
                await _dialogService.ShowMessage(
                    T["msgAlertLogOut"],
                     T["txtAlert"],
                     T["txtOk"],
                     T["txtCancel"],
                     async () =>
                     {
                         await _loginService.LogOffAsync();
                         await PopupNavigation.Instance.PopAllAsync(true);
                     },
                     async () =>
                     {
                         // Popping only one level leaves any popups underneath this one open.
                         await PopupNavigation.Instance.PopAsync(true);
                     });
            }
            else
            {
                // With no unexported surveys, log off happens without asking.
                await _loginService.LogOffAsync();
                await PopupNavigation.Instance.PopAllAsync(true);
            }
        }

        public async Task OnShowSurveyDataAsync()
        {
            // Navigation happens before the popups are dismissed, so the new page is already
            // pushed when this popup closes.
            await NavigationService.NavigateToAsync<SurveyDataPage>(null, NavigationMode.New, true);
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        public async Task OnShowSurveyDashboardAsync()
        {
            await NavigationService.NavigateToAsync<SurveyDashboardPage>(null, NavigationMode.New, true);
            await PopupNavigation.Instance.PopAllAsync(true);
        }


        public async Task OnSyncAsync()
        {
            // Constants.ReloadAll is passed to the sync module as its navigation parameter.
            await NavigationService.NavigateToModuleAsync<SyncModule>(Constants.ReloadAll, NavigationMode.New);
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        public async Task OnBackAsync()
        {
            // Back only dismisses popups and does no navigation.
            await PopupNavigation.Instance.PopAllAsync(true);
        }


        #endregion methods
    }
}
