/*
 * Drives the login screen: it holds the entered username and password, checks them against their
 * Required attributes, and passes them to the login service. A true result navigates to the main
 * module, while a false result or a caught exception sets AccessIsDenied. The password property is
 * emptied before the service is called, so only a local copy reaches it.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Data.Entities;
using Dorviro.Mobile.Logic.Application.Main;
using Xamarin.Essentials;

namespace Dorviro.Mobile.Logic.Application.Login.Login
{
    [ScreenKey("Login")]
    public class LoginViewModel : ThemableViewModel
    {
        private string _username;
        private string _password;
        private readonly LoginService _loginService;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Default text, replaced at each login attempt when a translation for LOGIN_INCORRECT
        /// exists.
        /// </summary>
        private string _accessDenied = "Access denied";
        private string _appVersion;
        private bool _accessIsDenied = false;

        public string AccessDeniedMsg
        {
            get => _accessDenied;
            set { _accessDenied = value; OnPropertyChanged(); }
        }

        public string AppVersion
        {
            get => _appVersion;
            set { _appVersion = value; OnPropertyChanged(); }
        }

        public bool AccessIsDenied
        {
            get => _accessIsDenied;
            set { _accessIsDenied = value; OnPropertyChanged(); }
        }

        [Required(ErrorMessage = "Enter your username")]
        public string Username
        {
            get => _username;
            set { _username = value?.Trim(); OnPropertyChanged(); }
        }

        [Required(ErrorMessage = "Enter your password")]
        public string Password
        {
            get => _password;
            set { _password = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// A new command is built on every read of this property, and its can-execute check runs
        /// the view model's validation.
        /// </summary>
        public ICommand LoginCommand 
            => new AsyncRelayCommand(OnLoginAsync, () => Validate(), new INotifyPropertyChanged[] { this });

        public LoginViewModel(
            LoginService loginService,
            IDeviceService deviceService,
            IDialogService dialogService)
        {
            _loginService = loginService;
            _dialogService = dialogService;
            AppVersion = "v" + VersionTracking.CurrentVersion;
        }

        public async Task OnLoginAsync()
        {
            var accessDeniedText = T["LOGIN_INCORRECT"];
            // A lookup that returns the key itself counts as missing, so the English default
            // stays.
            if (accessDeniedText != "LOGIN_INCORRECT") AccessDeniedMsg = accessDeniedText;
            
            // The username setter trims, so a whitespace-only username arrives here empty and ends
            // the attempt before any validation message; the password is kept as typed.
            if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrEmpty(Password)) return;
            
            await ValidateAsync();

            if (IsValid)
            {
                // Cleared first so that a previous failure's flag does not linger during a new
                // attempt.
                AccessIsDenied = false;
                var password = Password;
                // Emptying the bound property means that after a failed attempt the password must
                // be typed again.
                Password = "";
                // Stays false when the service throws, so every caught exception also ends with
                // AccessIsDenied set to true.
                bool authenticationResult = false;
                try
                {
                    authenticationResult = await _loginService.LoginAsync(Username, password);
                }
                catch (Exception e)
                {
                    // An exception whose message begins with 500 is shown as an inactive-user
                    // dialog, and any other goes to the diagnostic service.
                    if (e.Message.StartsWith("500"))
                    {
                        await _dialogService.ShowMessage(T["LOGIN_INACTIVE_USER"], T["lblError"]);
                    }
                    else
                    {
                        await DiagnosticService.HandleException(e);
                    }

                }
                
                if (authenticationResult)
                {
                    await NavigationService.NavigateToModuleAsync<MainModule>();
                }
                else
                {
                    AccessIsDenied = true;
                }
            }

        }
    }
}
