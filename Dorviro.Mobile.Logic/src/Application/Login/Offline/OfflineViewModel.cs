/*
 * Backs the offline screen. Arriving on it raises the error flag. The try-again command
 * synchronizes when the service reports a connection, then returns to the login page. Any
 * exception along the way raises the flag again and shows its message, while the busy flag
 * brackets each attempt.
 */
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Logic.Application.Login.Login;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Core.Services.UI;
using System.Windows.Input;

namespace Dorviro.Mobile.Logic.Application.Login.Offline
{
    public class OfflineViewModel : ThemableViewModel
    {
        private readonly ISynchronizationService _synchronizationService;
        private bool _hasError;
        private string _errorMessage;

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
        /// Each read of this property builds a new command, whose can-execute check is Validate.
        /// </summary>
        public ICommand TryAgainCommand => new AsyncRelayCommand(OnTryAgainCommandAsync, () => Validate(), this);


        public OfflineViewModel(ISynchronizationService synchronizationService)
        {
            _synchronizationService = synchronizationService;
        }

        public override Task OnNavigatedAsync(object parameter)
        {
            // Entering the page always sets the error state; nothing is awaited, so an already
            // completed task is returned.
            HasError = true;
            return Task.FromResult(0);
        }
        
        private async Task OnTryAgainCommandAsync()
        {
            try
            {
                IsBusy = true;
                ErrorMessage = "";

                // When offline, synchronization is skipped, but navigation to the login page still
                // happens.
                if (_synchronizationService.isOnline())
                    await _synchronizationService.Synchronize();

                await NavigationService.NavigateToAsync<LoginPage>(animated: true);
            }
            catch(System.Exception ex)
            {
                HasError = true;
                ErrorMessage = ex.Message;
                DiagnosticService.WriteException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
