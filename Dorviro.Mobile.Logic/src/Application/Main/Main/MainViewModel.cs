/*
 * View model for the main screen before an activity starts. It combines three child view models
 * (location, activity information and planned routes) and decides when an activity may be started.
 * InitializeAsync runs once: it attaches a handler to the activity type selection that switches
 * the location view, then initializes the children in order. OnNavigatedAsync runs on each
 * navigation: it asks for location permission and may send the user back to login, and otherwise
 * passes the parameter to each child and shows the content. Settings come from App.Configuration
 * and are read again whenever the cached copy is null.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Details;
using Dorviro.Mobile.Logic.Application.Helpers;
using Dorviro.Mobile.Logic.Application.Login;
using Dorviro.Mobile.Logic.Application.Main.Main.Account;
using Dorviro.Mobile.Logic.Application.Main.Main.Location;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using GeneralSettings = Dorviro.Mobile.Data.Entities.Models.GeneralSettings;

namespace Dorviro.Mobile.Logic.Application.Main.Main
{
    [ScreenKey("LocationActivity")]
    public class MainViewModel : ThemableViewModel
    {
        private readonly IDatabaseService _databaseService;
        private readonly IDeviceService _deviceService;
        private readonly IDialogService _dialogService;
        private readonly InterviewService _interviewService;
        private readonly IPermissionService _permissionService;
        private readonly ISynchronizationService _synchronizationService;
        private GeneralSettings _generalSettings;
        private LoginService _loginService;
        /// <summary>
        /// Starts true so the location view shows before any activity type is chosen.
        /// </summary>
        private bool _locationViewVisible = true;
        private bool _plannedRouteViewVisible;
        private bool _enablePosInfoGather;
        private bool _showContent;
        /// <summary>
        /// Set only after all three children have initialized, so if initialization throws it stays
        /// false and the next InitializeAsync call tries the whole sequence again.
        /// </summary>
        private bool _initialized;
        public LocationViewModel Location { get; set; }
        public ActivityInformationViewModel ActivityInformation { get; set; }
        public PlannedRoutesViewModel PlannedRoute { get; set; }

        public bool LocationViewVisible
        {
            get => _locationViewVisible;
            set
            {
                _locationViewVisible = value;
                OnPropertyChanged(nameof(LocationViewVisible));
            }
        }
        
        public bool PlannedRouteViewVisible
        {
            get => _plannedRouteViewVisible;
            set
            {
                _plannedRouteViewVisible = value;
                OnPropertyChanged(nameof(PlannedRouteViewVisible));
            }
        }

        public bool EnablePosInfoGather
        {
            get => _enablePosInfoGather;
            set
            {
                _enablePosInfoGather = value;
                OnPropertyChanged(nameof(EnablePosInfoGather));
            }
        }

        public bool ShowContent
        {
            get => _showContent;
            set
            {
                _showContent = value;
                OnPropertyChanged(nameof(ShowContent));
            }
        }


        public MainViewModel(LoginService loginService, IPermissionService permissionService, IDialogService dialogService, IDeviceService deviceService, ILocationService locationService, InterviewService interviewService, IDatabaseService databaseService, ISynchronizationService synchronizationService)
        {
            _loginService = loginService;
            _permissionService = permissionService;
            _dialogService = dialogService;
            _interviewService = interviewService;
            _databaseService = databaseService;
            // Each child is given this view model as its parent; the location service reaches only
            // ActivityInformation and is not stored here.
            Location = new LocationViewModel(this);
            ActivityInformation = new ActivityInformationViewModel(this, locationService, dialogService);
            PlannedRoute = new PlannedRoutesViewModel(this);
            _deviceService = deviceService;
            _synchronizationService = synchronizationService;
            _generalSettings = App.Configuration;
        }

        /// <summary>
        /// The expression body builds a new command on every read of the property, with Validate as
        /// the can-execute check.
        /// </summary>
        public ICommand LogOffCommand => new AsyncRelayCommand(OnLogOffAsync, () => Validate(), this, Location, ActivityInformation, PlannedRoute);
        
        public ICommand StartActivityCommand => new AsyncRelayCommand(OnStartActivityAsync, ()=> Validate(), this, Location, ActivityInformation, PlannedRoute);

        public ICommand InfoCommand => new AsyncRelayCommand(OnInfoAsync);
        
        public ICommand NewAccountCommand => new AsyncRelayCommand(OnNewAccount);

        public async Task OnLogOffAsync()
        {
            await _loginService.LogOffAsync();
        }

        public async Task OnStartActivityAsync()
        {
            // The static flag is copied from settings before the navigation below, so the activity
            // module is opened with the current value.
            Product3dModel.Is3dEnabled = _generalSettings.Is3dEnabled;
            if (_generalSettings.AmbassadorFlag)
                await _dialogService.ShowMessage(T["msgStartGpsActivity"]);
            await StartActivity();
        }

        private async Task StartActivity()
        {
            try
            {
                IsBusy = true;
                // Only when an ambassador account id is selected is that record marked visited; if
                // no record matches the id, it is skipped without error.
                if (Location.AmbassadorAccountIdSelected != null)
                {
                    var ambassadorAccountRepository = _databaseService.GetRepository<AmbassadorAccount>();
                    var ambassadorAccount = await ambassadorAccountRepository.GetAsync<int>(Location.AmbassadorAccountIdSelected.Value);
                    if (ambassadorAccount != null)
                    {
                        ambassadorAccount.Visited = true;
                        await ambassadorAccountRepository.SaveAsync(ambassadorAccount);
                    }
                }
                // The theme for the current activity type is applied before navigating, so the
                // activity module opens already styled. The finally block resets IsBusy even when
                // the save, theme or navigation throws, and the exception still propagates.
                await Resources.SetCustomActivityTheme(_interviewService.CurrentActivityType);
                await NavigationService.NavigateToModuleAsync<Mobile.Logic.Application.Activity.ActivityModule>();
            }
            finally
            {
                IsBusy = false;
            }
        }
        
        public async Task OnNewAccount()
        {
            await NavigationService.NavigateToAsync<AccountPage>();
        }

        public override async Task InitializeAsync()
        {
            if (_initialized)
                return;
            
            try
            {
                IsBusy = true;
                // App.Configuration is read again here because it may have been null when the
                // constructor ran.
                if (_generalSettings == null)
                    _generalSettings = App.Configuration;
                // The flag is copied once into a local, and the handler below uses this copy, not
                // later configuration changes. For example, if PlannedRouteFlag is true and the
                // selection is cleared, LocationViewVisible becomes false; if a type is selected
                // while PlannedRouteViewVisible is false, it becomes true.
                var plannedRoutes = _generalSettings.PlannedRouteFlag;
                EnablePosInfoGather = _generalSettings.EnablePosInfoGather;
                ActivityInformation.RegisterChange(nameof(ActivityInformation.ActivityTypeSelected), () =>
                {
                    // The visibility change is sent to the main thread because it drives bound UI.
                    // The handler returns a completed task at once, without waiting for that
                    // update.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if(ActivityInformation.ActivityTypeSelected == null)
                            LocationViewVisible = !plannedRoutes;
                        else         
                            LocationViewVisible = !PlannedRouteViewVisible;
                    });
                    return Task.FromResult(0);
                });
                
                // The children are awaited one after another in this order, so a failure in one
                // stops the ones after it.
                await Location.Initialize();
                await ActivityInformation.Initialize();
                await PlannedRoute.Initialize();
                _initialized = true;
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown with throw, which keeps its original
                // stack trace for the caller.
                DiagnosticService.WriteException(ex);
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override async Task OnNavigatedAsync(object parameter)
        {
            try
            {
                IsBusy = true;
                if(_generalSettings == null)
                    _generalSettings = App.Configuration;
                // Permission is requested on every navigation, not only the first.
                var permisionLocation = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                // In ambassador mode any status other than Granted sends the user back to login
                // with history cleared. The early return leaves ShowContent false, and finally
                // still resets IsBusy. Without the ambassador flag the screen carries on whatever
                // the permission result.
                if (_generalSettings.AmbassadorFlag && permisionLocation != Xamarin.Essentials.PermissionStatus.Granted)
                {
                    await _dialogService.ShowMessage(T["LocationDisabled"]);
                    await NavigationService.NavigateToModuleAsync<LoginModule>(NavigationMode.ClearHistory);
                    return;
                }
                    
                
                await Location.OnNavigated(parameter);
                await ActivityInformation.OnNavigated(parameter);
                await PlannedRoute.OnNavigated(parameter);
                // Content is shown only after all three children have handled the navigation
                // parameter.
                ShowContent = true;
            }
            catch (Exception ex)
            {
                DiagnosticService.WriteException(ex);
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task OnInfoAsync()
        {
            // Each call builds a new popup with its own InfoViewModel and pushes it onto the popup
            // stack.
            var popup = new InfoPopup
            {
                BindingContext = new InfoViewModel(_loginService, NavigationService, _deviceService)
            };

            await PopupNavigation.Instance.PushAsync(popup);
        }

        public override bool Validate()
        {
            // Any of the four required inputs being missing fails validation; a DateSelected of
            // DateTimeOffset.MinValue counts as no date chosen. Only when all four are present
            // does the base validation decide.
            if (ActivityInformation.ActivityTypeSelected == null ||
                Location.AccountSelected == null || 
                ActivityInformation.DateSelected == DateTimeOffset.MinValue ||
                ActivityInformation.StartTime == null)
                return false;
            return base.Validate();
        }
    }
}
