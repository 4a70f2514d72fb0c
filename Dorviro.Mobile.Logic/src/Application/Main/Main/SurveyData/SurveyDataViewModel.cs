/*
 * Drives a screen that lists locally stored activities with their surveys and sends them to the
 * server. On first initialization it resolves the interview and database services, then builds one
 * row per activity that has surveys. While doing so it deletes any activity that has none. Each
 * row joins the activity type, municipality, account and formatted start date into a label, and
 * sums the survey quantities. The send command refuses to run offline. Otherwise it refreshes the
 * login token, hands the database to the interview service to upload the activities, then
 * navigates back. Errors show a dialog instead of being thrown.
 */
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Extensions;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Main.Main.SurveyData.Model;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Repositories;
using Dorviro.Mobile.Storage.Core.Services;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Main.Main.SurveyData
{
    using Account = Dorviro.Mobile.Data.Entities.Models.Account;
    using Activity = Dorviro.Mobile.Data.Entities.Models.Activity;

    [ScreenKey("SurveyDataRecords")]
    public class SurveyDataViewModel : ThemableViewModel
    {
        /// <summary>
        /// Set only after a load finishes, so later calls to InitializeAsync return without reading
        /// the database again.
        /// </summary>
        private bool _initialized;
        private IDialogService _dialogService;
        private readonly IHttpService _httpService;
        private readonly IAuthenticationService _authenticationService;

        protected InterviewService Interview { get; set; }
        protected IDatabaseService Database { get; set; }

        ObservableCollection<SurveyDataActivityModel> _surveyData = new ObservableCollection<SurveyDataActivityModel>();
        /// <summary>
        /// Survey Records
        /// </summary>
        public ObservableCollection<SurveyDataActivityModel> SurveyData
        {
            get { return _surveyData; }
            set
            {
                _surveyData = value;
                OnPropertyChanged(nameof(SurveyData));
            }
        }

        /// <summary>
        /// Each read of these properties builds a new command object; sending is allowed only while
        /// at least one row is listed.
        /// </summary>
        public ICommand BackCommand => new AsyncRelayCommand(OnBackAsync, () => true, this);
        public ICommand SendDataCommand => new AsyncRelayCommand(OnSaveAsync, () => SurveyData.Count > 0, this);

        public SurveyDataViewModel(
            IDialogService dialogService, 
            IHttpService httpService,
            IAuthenticationService authenticationService)
        {
            _dialogService = dialogService;
            _httpService = httpService;
            _authenticationService = authenticationService;
        }

        public override async Task InitializeAsync()
        {
            if (_initialized)
            {
                return;
            }

            // Interview and Database stay null until this point, so InitializeSurvey and
            // OnSaveAsync depend on InitializeAsync having run first.
            Interview = DependencyService.Get<InterviewService>();
            Database = DependencyService.Get<IDatabaseService>();

            await InitializeSurvey();
            _initialized = true;
        }

        /// <summary>
        /// Reads every activity and looks up its type, municipality, account and surveys one query
        /// at a time, so an activity with surveys costs four queries. The rows collect in a local
        /// list and are added to the bound collection in a single step at the end.
        /// </summary>
        public async Task InitializeSurvey()
        {
            List<SurveyDataActivityModel> surveyDataRecords = new List<SurveyDataActivityModel>();

            try
            {
                IRepository<ActivityType> activityTypeRepository = Database.GetRepository<ActivityType>();
                IRepository<Activity> activityRepository = Database.GetRepository<Activity>();
                IRepository<Account> accountsRepository = Database.GetRepository<Account>();
                IRepository<Survey> surveyRepository = Database.GetRepository<Survey>();
                GeneralSettings generalSettings = App.Configuration;
                IRepository<Municipality> municipalitiesRespository = Database.GetRepository<Municipality>();

                // Reads at most 10000 activities, starting at offset 0; the lookups below use the
                // same page size.
                var activities = await activityRepository.GetAllAsync(10000, 0);

                // One builder is reused for every row, so it must be emptied after each row is
                // built.
                StringBuilder firstColumn = new StringBuilder();
                if (activities != null && activities.Any())
                {
                    foreach (Activity act in activities)
                    {                        
                        var surveysByActivity = await surveyRepository.GetAllAsync(10000, 0,  e=> e.ActivityId == act.UpdatedId);
                        // An activity with no surveys gets no row and is deleted from the local
                        // store.
                        if (surveysByActivity != null && surveysByActivity.Any())
                        {
                            // Each of the three name parts is appended with a trailing " - " only
                            // when the record exists and its name is not empty. Missing parts are
                            // left out, so the label can start directly with the date.
                            ActivityType activityType = (await activityTypeRepository.GetAllAsync(10000, 0, a => a.Id == act.ActivityTypeId)).FirstOrDefault();
                            if (activityType != null && !string.IsNullOrEmpty(activityType.Name))
                            {
                                firstColumn.Append(activityType.Name + " - ");
                            }
                            Municipality municipality = (await municipalitiesRespository.GetAllAsync(10000, 0, m => m.Id == act.MunicipalityId)).FirstOrDefault();
                            if (municipality != null && !string.IsNullOrEmpty(municipality.Name))
                            {
                                firstColumn.Append(municipality.Name + " - ");
                            }
                            Account account = (await accountsRepository.GetAllAsync(10000, 0, m => m.Id == act.AccountId)).FirstOrDefault();
                            if (account != null && !string.IsNullOrEmpty(account.Name))
                            {
                                firstColumn.Append(account.Name + " - ");
                            }
                            // US puts the month first, UK the day first, and SO or any other
                            // setting gives year/month/day; the start time is first turned into
                            // device local time.
                            switch (generalSettings.DateFormat)
                            {
                                case DateFormat.US:
                                    firstColumn.Append(act.StartTimeActivity.LocalDateTime.ToString("MM/dd/yyyy"));
                                    break;
                                case DateFormat.UK:
                                    firstColumn.Append(act.StartTimeActivity.LocalDateTime.ToString("dd/MM/yyyy"));
                                    break;
                                case DateFormat.SO:
                                    firstColumn.Append(act.StartTimeActivity.LocalDateTime.ToString("yyyy/MM/dd"));
                                    break;
                                default:
                                    firstColumn.Append(act.StartTimeActivity.LocalDateTime.ToString("yyyy/MM/dd"));
                                    break;
                            }

                            // A label that is still empty falls back to the translated
                            // "NoDescription" text. StartTime uses a 12-hour clock with an AM/PM
                            // marker. Total is survey count, product sum and incentive sum: three
                            // surveys with product quantities 2, 1 and 4 and incentive quantities
                            // 1, 0 and 1 give "3 - 7 - 2".
                            SurveyDataActivityModel surveyDataActivityModel = new SurveyDataActivityModel
                            {
                                ActivityLocationInformation = !String.IsNullOrEmpty(firstColumn.ToString()) ? firstColumn.ToString() : T["NoDescription"],
                                StartTime = act.StartTimeActivity.LocalDateTime.ToString("hh:mm tt"),
                                Total = $"{surveysByActivity.Count()} - {surveysByActivity.Sum(c=>c.ProductQuantity)} - {surveysByActivity.Sum(c => c.IncentiveQuantity)}",
                            };
                            surveyDataRecords.Add(surveyDataActivityModel);
                            firstColumn.Clear();
                        }
                        else { await activityRepository.RemoveAsync(act); }
                    }
                }
                // Rows are added only when the whole loop succeeds, so a failure part way through
                // lists nothing from this pass.
                SurveyData.AddRange(surveyDataRecords);
            }
            catch (Exception ex)
            {
                // Any failure while reading or building rows shows one error dialog, with the same
                // translated text as both title and message.
                await _dialogService.ShowMessage(T["lblError"], T["lblError"]);
            }
        }

        public async Task OnBackAsync()
        {
            if (NavigationService.CanGoBack)
            {
                await NavigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Only full internet access counts as connected; limited or local network access makes
        /// sending show the offline message.
        /// </summary>
        private static bool HasConnection() => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public async Task OnSaveAsync()
        {
            if (!HasConnection())
            {
                var warningMessage = T["offLineModeWarning"];
                // If the translation lookup gives back the key itself, the text is treated as
                // missing and a fixed English message is used.
                if (warningMessage == "offLineModeWarning")
                {
                    warningMessage = "You are offline";
                }
                await _dialogService.ShowMessage(warningMessage, string.Empty);
                return;
            }

            // The loading dialog gets a no-op callback and returns a delegate that closes it,
            // which both the success path and the finally block call.
            var hideDialog = await _dialogService.ShowLoading(T["lblSendingSurveys"], async () => await Task.FromResult(0));

            try
            {
                // The token is refreshed before the upload so the requests carry a current login.
                // If either step throws, the screen stays open and the error branch runs.
                await _authenticationService.RefreshTokenAsync();
                await InterviewService.SendActivities(Database, _httpService);
                hideDialog();
                await NavigationService.GoBackAsync();
            }
            catch (Exception ex)
            {
                // The exception is sent to App Center crash reporting before the user sees the
                // not-sent message; the dialog is still closed in finally.
                Crashes.TrackError(ex);
                await _dialogService.ShowMessage(T["lblError"], T["lblDataNotSended"]);
            }
            finally
            {
                hideDialog();
            }
        }
    }
}
