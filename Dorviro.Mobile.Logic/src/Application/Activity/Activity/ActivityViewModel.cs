/*
 * Supplies the activity tab page with its tab-visibility flags and a tap command. The flags come
 * from the current activity type held by InterviewService, or, for multimedia, from a content
 * query. Both constructors end up holding the same two services, one set taken from
 * DependencyResolver and one set passed in. Other constructor parameters are accepted but not
 * stored.
 */
using Dorviro.Mobile.Core;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity
{
    public class ActivityViewModel : ThemableViewModel
    {
        private readonly InterviewService _interviewService;

        private readonly IDatabaseService _databaseService;

        public ActivityViewModel()
        {
            _databaseService = DependencyResolver.Current.Get<IDatabaseService>();
            _interviewService = DependencyResolver.Current.Get<InterviewService>();
        }

        public ActivityViewModel(
            InterviewService interviewService,
            IDialogService dialogService,
            LoginService loginService,
            IDeviceService deviceService,
            IPackageManager packageManager,
            IDatabaseService databaseService)
        {
            _databaseService = databaseService;
            _interviewService = interviewService;
        }

        /// <summary>
        /// A new command object is built on every read of this property.
        /// </summary>
        public ICommand TapCommand => new AsyncRelayCommand(c => Tap(c));

        private async Task Tap(object content)
        {
            // Inputs that are not pages are ignored. For a page, navigation goes to the page's
            // runtime type, not to the instance itself, and any failure is passed to
            // DiagnosticService instead of being thrown.
            if (content is Page)
            {
                try
                {
                    await NavigationService.NavigateToAsync(content.GetType());
                }
                catch (System.Exception exception)
                {
                    await DiagnosticService.HandleException(exception);
                }
            }
        }

        public bool QuestionnaryTabIsEnabled
        {
            get
            {
                // The result is true only when a questionnaire code is present and
                // PageConfigurationId is empty. For example, code "Q" with no id gives true, code
                // "Q" with id 4 gives false, and a blank code always gives false.
                if (_interviewService.CurrentActivityType.PageConfigurationId.HasValue
                    && !string.IsNullOrWhiteSpace(_interviewService.CurrentActivityType.DynamicQuestionaryDynamicQuestionaryCode))
                {
                    return false;
                }

                return !string.IsNullOrWhiteSpace(_interviewService.CurrentActivityType.DynamicQuestionaryDynamicQuestionaryCode);
            }
        }

        public bool MultimediaTabIsEnabled
        {
            get
            {
                // This blocks the calling thread until the query finishes. It fetches up to 10000
                // content rows in the listed categories and reports whether any came back.
                return Task.Run(async () =>
                    await _databaseService.GetRepository<Content>().GetAllAsync(10000, 0, c => c.CategoryId == 13 || c.CategoryId == 15 || c.CategoryId == 18)).Result.Count > 0;
            }
        }

        public bool ShowStockTab => _interviewService.CurrentActivityType.ShowStockTab;

        public bool ShowContentTab => _interviewService.CurrentActivityType.ShowContentTab;
    }
}
