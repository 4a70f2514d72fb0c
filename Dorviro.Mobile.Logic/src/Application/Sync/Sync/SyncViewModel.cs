/*
 * Drives the synchronization screen. When the page is navigated to, it decides whether a full
 * reload is needed and starts a sync at once. It first requires location permission, sending the
 * user back to the login module if it is refused. It then resets error and progress state, runs
 * the synchronization service with a progress notifier and moves on to the main module on success.
 * Any failure is shown through HasError and ErrorMessage for the retry command.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Logic.Application.Login;
using Dorviro.Mobile.Logic.Application.Main;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Xamarin.Essentials;

namespace Dorviro.Mobile.Logic.Application.Sync.Sync
{
    public class SyncViewModel : ThemableViewModel
    {
        private readonly ISynchronizationService _synchronizationService;

        private readonly IPermissionService _permissionService;

        private readonly IDatabaseService _databaseService;

        private readonly IDialogService _dialogService;

        private string _errorMessage = string.Empty;

        private bool _hasError;

        public bool HasError
        {
            get => _hasError;
            set
            {
                _hasError = value;
                OnPropertyChanged(nameof(HasError));
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        /// <summary>
        /// This notifier is handed to the synchronization service, which reports progress through
        /// it; the fields are reset before each run.
        /// </summary>
        public ProgressNotifier Progress { get; set; }

        /// <summary>
        /// A manual retry never forces a full reload, and is gated by Validate.
        /// </summary>
        public ICommand SyncCommandAsync => new AsyncRelayCommand(() => OnSyncCommandAsync(false), Validate, this);

        public SyncViewModel(
            ISynchronizationService synchronizationService,
            IPermissionService permissionService,
            IDatabaseService databaseService,
            IDialogService dialogService
        )
        {
            _synchronizationService = synchronizationService;
            _permissionService = permissionService;
            _databaseService = databaseService;
            _dialogService = dialogService;

            Progress = new ProgressNotifier();
        }

        public override async Task OnNavigatedAsync(object parameter)
        {
            var reloadAll = false;
            if (parameter != null)
            {
                // Only a parameter whose string form equals Constants.ReloadAll requests a full
                // reload; any other value is ignored.
                if (parameter.ToString() == Constants.ReloadAll)
                {
                    reloadAll = true;
                }
            }

            // The first launch after an app version change always forces a full reload, whatever
            // parameter was passed.
            if(VersionTracking.IsFirstLaunchForCurrentVersion)
            {
                reloadAll = true;
            }
            
            await OnSyncCommandAsync(reloadAll);
           
        }

        private async Task OnSyncCommandAsync(bool reloadAll)
        {
            try
            {
                var result = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                // Any status other than Granted, including denied or unknown, ends the flow with a
                // message and a move to the login module. The finally block still runs on this
                // return.
                if (result != PermissionStatus.Granted)
                {
                    await _dialogService.ShowMessage(T["LocationDisabled"]);
                    await NavigationService.NavigateToModuleAsync<LoginModule>(null, NavigationMode.Forward);
                    return;
                }

                // State is cleared before the run so that an earlier failed attempt's error does
                // not stay visible during a retry.
                HasError = false;
                IsBusy = true;
                ErrorMessage = "";
                Progress.Progress = 0;
                Progress.Divider = 256;
                Progress.CurrentStep = 0;
                await _synchronizationService.Synchronize(false, reloadAll, Progress);

                // The main module is reached only if Synchronize completes without throwing; any
                // exception skips this navigation.
                await NavigationService.NavigateToModuleAsync<MainModule>();
            }
            catch (Exception e)
            {
                // The exception text is shown to the user as is, and the error is also logged.
                HasError = true;
                ErrorMessage = e.Message;
                DiagnosticService.WriteException(e);
            }
            finally
            {
                // IsBusy is cleared on success, failure and the permission-denied return alike.
                IsBusy = false;
            }
        }
    }
}
