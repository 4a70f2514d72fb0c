using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Conclusion;
using Dorviro.Mobile.Logic.Application.Main;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Rg.Plugins.Popup.Services;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Information
{
    /// <summary>
    /// The activity's last tab: who runs which activity where, the app version, and closing the
    /// activity.
    /// </summary>
    [ScreenKey("Information")]
    public class InformationViewModel : ThemableViewModel
    {
        private readonly InterviewService _interviewService;
        private readonly IDeviceService _deviceService;
        private string _userDisplayName;
        private string _activityName;
        private string _accountName;
        private string _appVersion;

        /// <summary>
        /// Keeps the interview and device services; the login, dialog and database services go unused.
        /// The OTP popup builds one with null services that is never shown.
        /// </summary>
        public InformationViewModel(InterviewService interviewService, LoginService loginService, IDialogService dialogService, IDeviceService deviceService, IDatabaseService databaseService)
        {
            _interviewService = interviewService;
            _deviceService = deviceService;
        }

        public string UserDisplayName { get => _userDisplayName; set { _userDisplayName = value; OnPropertyChanged(nameof(UserDisplayName)); } }
        public string ActivityName { get => _activityName; set { _activityName = value; OnPropertyChanged(nameof(ActivityName)); } }
        public string AccountName { get => _accountName; set { _accountName = value; OnPropertyChanged(nameof(AccountName)); } }
        public string AppVersion { get => _appVersion; set { _appVersion = value; OnPropertyChanged(nameof(AppVersion)); } }

        public ICommand CloseActivityCommand => new AsyncRelayCommand(OnCloseActivityAsync);

        public override Task InitializeAsync()
        {
            UserDisplayName = _interviewService.UserDisplayName;
            ActivityName = _interviewService.CurrentActivityType?.Name;
            AccountName = _interviewService.Account?.Name;
            AppVersion = _deviceService.GetVersion();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Saving the popup closes the activity with its open survey and returns to the main module.
        /// </summary>
        private async Task OnCloseActivityAsync()
        {
            var popup = new CloseActivityPopup
            {
                BindingContext = new CloseActivityViewModel(async () =>
                {
                    await _interviewService.CloseActivity();
                    await NavigationService.NavigateToModuleAsync<MainModule>();
                }, false, null)
            };
            await PopupNavigation.Instance.PushAsync(popup);
        }
    }
}
