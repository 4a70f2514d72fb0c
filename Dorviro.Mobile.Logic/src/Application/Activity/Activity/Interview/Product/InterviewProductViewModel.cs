using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product
{
    /// <summary>
    /// The product page pushed on top of the interview. Its commands are the ones the product
    /// view models built with it show as their legacy buttons.
    /// </summary>
    [ScreenKey("InterviewProduct")]
    public class InterviewProductViewModel : ThemableViewModel
    {
        private readonly InterviewService _interviewService;

        public InterviewProductViewModel(IDialogService dialogService, IFileSystem fileSystem, IDatabaseService databaseService, InterviewService interviewService)
        {
            _interviewService = interviewService;

            BackCommand = new AsyncRelayCommand(OnBackAsync);
            CancelInterviewCommand = new AsyncRelayCommand(OnCancelInterviewAsync);
            ContinueCommand = new AsyncRelayCommand(OnBackAsync);
        }

        public ICommand BackCommand { get; }

        public ICommand CancelInterviewCommand { get; }

        /// <summary>
        /// The page sits on top of the interview, so continuing returns to it.
        /// </summary>
        public ICommand ContinueCommand { get; }

        private Task OnBackAsync()
        {
            return NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Drops the open survey without saving it and returns to the interview.
        /// </summary>
        private async Task OnCancelInterviewAsync()
        {
            await _interviewService.CloseSurvey(true);
            await NavigationService.GoBackAsync();
        }
    }
}
