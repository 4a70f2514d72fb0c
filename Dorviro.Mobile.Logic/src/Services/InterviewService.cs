/*
 * Keeps the state of one field interview session (the current activity, the survey inside it and
 * the products chosen for it), stores it in the local database and sends it to the REST API when
 * the device has internet. NewSurvey makes an activity through NewActivity when none is open and
 * closes any open survey before starting the next one. CloseSurvey uploads the activity if needed,
 * points the survey at the server's activity id and uploads the survey, or else keeps it on the
 * activity for a later send. CloseActivity stamps the end time, saves and clears the session, then
 * SendActivities posts everything still stored and deletes it locally. GetValidSwitchBoardMatrix
 * and GetFinalProposedProduct turn the survey's product, age group, gender and the account's
 * region into a proposed product.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Infrastructure;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Repositories;
using Dorviro.Mobile.Storage.Core.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using NetworkAccess = Xamarin.Essentials.NetworkAccess;
using Connectivity = Xamarin.Essentials.Connectivity;

namespace Dorviro.Mobile.Logic.Services
{
    /// <summary>
    /// Each setter raises OnPropertyChanged so bound views refresh. Several setters also copy the
    /// new value's id into CurrentActivity or CurrentSurvey, so a selection reaches the stored
    /// record only while that record is open.
    /// </summary>
    public class InterviewService : BindableViewModel
    {
        private const string dtFormat = "yyyy-MM-dd HH:mm:ss";

        private readonly IDatabaseService _databaseService;
        private readonly IConfigurationService _configurationService;
        private readonly IHttpService _httpService;
        private readonly IAuthenticationService _authenticationService;

        public Action<bool> OnBeforeCloseSurvey { get; set; }
        /// <summary>
        /// CloseSurvey invokes this with true only when the interview is cancelled.
        /// </summary>
        public Action<bool> OnNewSurvey { get; set; }

        /// <summary>
        /// Local id counters. Each is seeded once from the lowest stored id (or 0), then
        /// pre-decremented, so ids made on the device are negative, cannot be mistaken for positive
        /// server ids and are not handed out again while a row holds them.
        /// </summary>
        private int _activityIdGenerator = 0;
        private int _surveyIdGenerator = 0;
        private int _stocksIdGenerator = 0;

        /// <summary>
        /// Stands for "no end time yet" on a new activity and for "never exported" on a new survey.
        /// SendActivities compares only the date part, so any EndTimeActivity dated on or before
        /// 1970-01-01 counts as unset.
        /// </summary>
        private static DateTimeOffset minDateTimeOffset = new DateTimeOffset(1970, 1, 1, 1, 1, 1, TimeSpan.FromSeconds(0));
        /// <summary>
        /// Placeholder written into ConfigurableField1Answer of every new survey.
        /// </summary>
        private static DateTime minDateTime = new DateTime(1970, 1, 1, 0, 0, 0);

        private Account _account;
        /// <summary>
        /// The activity's AccountId becomes 0 when the account is cleared, while NewActivity writes
        /// -1 for a missing account. CloseActivity sets CurrentActivity to null before clearing
        /// Account, so the saved activity keeps its account id.
        /// </summary>
        public Account Account
        {
            get => _account;
            set
            {
                _account = value;
                if (CurrentActivity != null)
                    CurrentActivity.AccountId = value == null ? 0 : value.Id;

                OnPropertyChanged();
            }
        }

        private DistributionChannels _DistributionChannelName;
        public DistributionChannels DistributionChannelName
        {
            get => _DistributionChannelName;
            set
            {
                _DistributionChannelName = value;
                OnPropertyChanged();
            }
        }

        private ActivityType _activityType;
        /// <summary>
        /// The setter returns before the default product and sub-brand are filled in. The lookup is
        /// queued on the main thread, so code that reads DefaultCurrentActivityTypeProduct right
        /// after setting the type may still see the value for the previous type.
        /// </summary>
        public ActivityType CurrentActivityType
        {
            get => _activityType;
            set
            {
                _activityType = value;
                if (CurrentActivity != null)
                    CurrentActivity.ActivityTypeId = value == null ? 0 : value.Id;

                if (value != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The lookup reads CurrentActivityType when it runs rather than when it
                        // was queued, so two quick changes both resolve to the later type.
                        DefaultCurrentActivityTypeProduct = await GetDefaultCurrentActivityTypeProduct();
                        DefaultCurrentActivityTypeSubBrand = null;
                        if (DefaultCurrentActivityTypeProduct != null)
                        {
                            // The sub-brand is looked up only when the activity type names a
                            // product that exists locally. Otherwise there is no default
                            // sub-brand.
                            var subBrand = await _databaseService.GetRepository<SubBrand>().GetAllAsync(10000, 0, c => c.Id == DefaultCurrentActivityTypeProduct.SubBrandId);
                            if (subBrand != null && subBrand.Any())
                                DefaultCurrentActivityTypeSubBrand = subBrand.FirstOrDefault();
                        }
                    });
                }

                OnPropertyChanged();
            }
        }

        private Activity _activity;
        /// <summary>
        /// Only NewActivity assigns an activity here, and CloseActivity clears it.
        /// </summary>
        public Activity CurrentActivity
        {
            get => _activity;
            protected set
            {
                _activity = value;
                OnPropertyChanged();
            }
        }

        private Survey _survey;
        /// <summary>
        /// Assigned by NewSurvey; cleared by CloseSurvey, CancelSurvey and a cancelling
        /// CloseActivity.
        /// </summary>
        public Survey CurrentSurvey
        {
            get => _survey;
            protected set
            {
                _survey = value;
                OnPropertyChanged();
            }
        }

        private Municipality _municipality;
        public Municipality Municipality
        {
            get => _municipality;
            set
            {
                _municipality = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// NewActivity adds StartTime to DateActivity to form both the start time and the date of
        /// the activity, so both must be set before NewActivity runs.
        /// </summary>
        public DateTimeOffset DateActivity { get; set; }
        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// Copied into the survey's start coordinates when NewSurvey creates it.
        /// </summary>
        public double Latitude { get; internal set; }
        public double Longitude { get; internal set; }
        /// <summary>
        /// This class only ever sets this to true, in NewSurvey.
        /// </summary>
        public bool IsNewSurvey { get; internal set; }

        private Product _selectedProduct;
        /// <summary>
        /// The id goes into CurrentSurvey.CurrentProductId, which GetValidSwitchBoardMatrix needs.
        /// A product picked while no survey is open is not carried into the next survey.
        /// </summary>
        public Product SelectedProduct
        {
            get => _selectedProduct;
            set
            {
                _selectedProduct = value;
                OnPropertyChanged();
                if (CurrentSurvey != null)
                    CurrentSurvey.CurrentProductId = value?.Id;
            }
        }

        private Product _selectedProduct2;
        /// <summary>
        /// Mirrors into CurrentProduct2Id under the same rule as SelectedProduct.
        /// </summary>
        public Product SelectedProduct2
        {
            get => _selectedProduct2;
            set
            {
                _selectedProduct2 = value;
                OnPropertyChanged();
                if (CurrentSurvey != null)
                    CurrentSurvey.CurrentProduct2Id = value?.Id;
            }
        }

        private Product _selectedProduct3;
        /// <summary>
        /// Mirrors into CurrentProduct3Id under the same rule as SelectedProduct.
        /// </summary>
        public Product SelectedProduct3
        {
            get => _selectedProduct3;
            set
            {
                _selectedProduct3 = value;
                OnPropertyChanged();
                if (CurrentSurvey != null)
                    CurrentSurvey.CurrentProduct3Id = value?.Id;
            }
        }

        private SubBrand _selectedSubBrand;
        public SubBrand SelectedSubBrand
        {
            get => _selectedSubBrand;
            set
            {
                _selectedSubBrand = value;
                OnPropertyChanged();
            }
        }

        private Product _proposedProduct;
        /// <summary>
        /// NewSurvey sets this after creating CurrentSurvey, so the activity type's default product
        /// id lands in the new survey's ProposedProductId.
        /// </summary>
        public Product ProposedProduct
        {
            get => _proposedProduct;
            set
            {
                _proposedProduct = value;
                OnPropertyChanged();
                if (CurrentSurvey != null)
                    CurrentSurvey.ProposedProductId = value?.Id;
            }
        }

        private SubBrand _proposedSubBrand;
        public SubBrand ProposedSubBrand
        {
            get => _proposedSubBrand;
            set
            {
                _proposedSubBrand = value;
                OnPropertyChanged();
            }
        }

        private SubBrand _displayedSubBrand;
        public SubBrand DisplayedSubBrand
        {
            get => _displayedSubBrand;
            set
            {
                _displayedSubBrand = value;
                OnPropertyChanged();
            }
        }

        private Product _displayedProduct;
        public Product DisplayedProduct
        {
            get => _displayedProduct;
            set
            {
                _displayedProduct = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reset to null by each NewSurvey.
        /// </summary>
        public IList<Product> ProposedProducts { get; set; }

        private Product _defaultProposedProductMaxCriteria;
        /// <summary>
        /// Reset to null by each NewSurvey, as is CriteriaProductId.
        /// </summary>
        public Product DefaultProposedProductMaxCriteria
        {
            get => _defaultProposedProductMaxCriteria;
            set
            {
                _defaultProposedProductMaxCriteria = value;
                OnPropertyChanged();
            }
        }

        private Product _defaultCurrentActivityTypeProduct;
        /// <summary>
        /// Filled by the work queued in the CurrentActivityType setter; NewSurvey copies it into
        /// ProposedProduct.
        /// </summary>
        public Product DefaultCurrentActivityTypeProduct
        {
            get => _defaultCurrentActivityTypeProduct;
            set
            {
                _defaultCurrentActivityTypeProduct = value;
                OnPropertyChanged();
            }
        }

        private SubBrand _defaultCurrentActivityTypeSubBrand;
        public SubBrand DefaultCurrentActivityTypeSubBrand
        {
            get => _defaultCurrentActivityTypeSubBrand;
            set
            {
                _defaultCurrentActivityTypeSubBrand = value;
                OnPropertyChanged();
            }
        }

        public IList<Product> AllProducts { get; set; }

        private AmbassadorRoute _ambassadorRoute;
        /// <summary>
        /// Unlike Account, a cleared route leaves the activity's AmbassadorRouteId null rather than
        /// 0.
        /// </summary>
        public AmbassadorRoute AmbassadorRoute
        {
            get => _ambassadorRoute;
            set
            {
                _ambassadorRoute = value;
                OnPropertyChanged();

                if (CurrentActivity != null)
                    CurrentActivity.AmbassadorRouteId = value?.Id;
            }
        }

        /// <summary>
        /// Nothing is cached: each read runs the configuration lookup on the thread pool and blocks
        /// until it returns. UserDisplayName reads it up to four times per call, and NewActivity
        /// reads it twice.
        /// </summary>
        public UserIdentity UserIdentity
        {
            get => Task.Run(() => _configurationService.GetConfiguration<UserIdentity>("UserIdentity")).Result;
        }

        /// <summary>
        /// With Name N, Surname S and Username u the result is "N S (u)"; without a stored identity
        /// it is the empty string.
        /// </summary>
        public string UserDisplayName
        {
            get
            {
                if (UserIdentity != null)
                    return $"{UserIdentity.Name} {UserIdentity.Surname} ({UserIdentity.Username})";

                return "";
            }
        }

        private bool _enabledTobaccoMix;
        public bool EnabledTobaccoMix
        {
            get => _enabledTobaccoMix;
            set
            {
                _enabledTobaccoMix = value;
                OnPropertyChanged();
            }
        }

        private bool _enabledCigaretteAnimation ;
        public bool EnabledCigaretteAnimation
        {
            get => _enabledCigaretteAnimation;
            set
            {
                _enabledCigaretteAnimation = value;
                OnPropertyChanged();
            }
        }

        private bool _enabledImageGallery;
        public bool EnabledImageGallery
        {
            get => _enabledImageGallery;
            set
            {
                _enabledImageGallery = value;
                OnPropertyChanged();
            }
        }

        private bool _enabledBrandStory;
        public bool EnabledBrandStory
        {
            get => _enabledBrandStory;
            set
            {
                _enabledBrandStory = value;
                OnPropertyChanged();
            }
        }

        private int? _criteriaProductId;
        public int? CriteriaProductId
        {
            get => _criteriaProductId;
            set
            {
                _criteriaProductId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only stores the services; no data is loaded until a session method runs.
        /// </summary>
        public InterviewService(IDatabaseService databaseService,
            IConfigurationService configurationService,
            IHttpService httpService,
            IAuthenticationService authenticationService)
        {
            _httpService = httpService;
            _databaseService = databaseService;
            _configurationService = configurationService;
            _authenticationService = authenticationService;
        }

        /// <summary>
        /// Guards only LogSurveyAction; no other member takes this lock.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Keeps at most one log entry per action text, so repeating an action moves its timestamp
        /// forward. For example, an action logged at 10:00 and again at 10:05 leaves one entry at
        /// 10:05. The call does nothing while no survey is open. Times are local device time.
        /// </summary>
        public void LogSurveyAction(string action)
        {
            lock (_sync)
            {
                if (CurrentSurvey == null) return;

                if (CurrentSurvey.SurveyLogs == null)
                    CurrentSurvey.SurveyLogs = new List<SurveyLog>();

                var sLog = CurrentSurvey.SurveyLogs.FirstOrDefault(l => l.Action == action);
                if (sLog != null)
                {
                    sLog.LogDateTime = DateTime.Now;
                    return;
                }

                SurveyLog surveyLog = new SurveyLog();
                surveyLog.LogDateTime = DateTime.Now;
                surveyLog.Action = action;

                CurrentSurvey.SurveyLogs.Add(surveyLog);
            }
        }

        /// <summary>
        /// Does nothing when offline or when no activity is open. The local Id stays as it is, and
        /// the server's id is kept in UpdatedId. Surveys queued on the activity get that server id
        /// as their ActivityId and are saved as uploaded. The activity row is saved last.
        /// </summary>
        private async Task UploadActivity(bool retried = false)
        {
            try
            {
                if (HasConnection() && CurrentActivity != null)
                {
                    // For example, a local activity -3 that the server answers with id 512 keeps
                    // Id -3, which stock rows and the repository use, and gets UpdatedId 512 for
                    // its surveys.
                    var result = await _httpService.PostAsync<Activity, Activity>("/api/v1/activities", CurrentActivity);
                    CurrentActivity.IsUploaded = true;
                    CurrentActivity.UpdatedId = result.Id;

                    var activityRepository = _databaseService.GetRepository<Activity>();

                    if (CurrentActivity.Surveys != null && CurrentActivity.Surveys.Any())
                    {
                        var surveyRepository = _databaseService.GetRepository<Survey>();

                        foreach (var surv in CurrentActivity.Surveys)
                        {
                            // These surveys are marked uploaded because they were attached to the
                            // activity that was just posted.
                            surv.IsUploaded = true;
                            surv.ActivityId = CurrentActivity.UpdatedId;

                            await surveyRepository.Save(surv);
                        }

                        // The list is dropped before the activity is saved, so these surveys are
                        // not attached to it again.
                        CurrentActivity.Surveys = null;
                    }

                    await activityRepository.Save(CurrentActivity);
                }
            }
            catch (Exception ex)
            {
                Debugger.Break();
                // A failed upload leaves the activity marked as not uploaded, so the next
                // CloseSurvey or SendActivities sends it again.
                CurrentActivity.IsUploaded = false;
                // A 401 is recognised by the exception message prefix. After a token refresh the
                // upload is retried once; a retry that succeeds marks the activity uploaded.
                if (!retried && ex is HttpRequestException && ex.Message.StartsWith("401") && HasConnection())
                {
                    await _authenticationService.RefreshTokenAsync();
                    await UploadActivity(true).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Sends only when the activity is already uploaded, so the survey's ActivityId holds the
        /// server id. Otherwise IsUploaded stays false and CloseSurvey keeps the survey on the
        /// activity for a later send.
        /// </summary>
        private async Task UploadSurvey(bool retried = false)
        {
            try
            {
                if (HasConnection() && CurrentSurvey != null)
                {
                    if (CurrentActivity?.IsUploaded ?? false)
                    {
                        var questionsAnswersRepository = _databaseService.GetRepository<QuestionAnswer>();
                        if (CurrentSurvey.QuestionsAnswers == null || !CurrentSurvey.QuestionsAnswers.Any())
                        {
                            // Answers are stored under the survey's local id, so they are reloaded
                            // by CurrentSurvey.Id when they are not already in memory.
                            var questionAnswers = await questionsAnswersRepository.GetAllAsync(10000, 0, o => o.SurveyId == CurrentSurvey.Id);
                            CurrentSurvey.QuestionsAnswers = questionAnswers.ToList();
                        }

                        await _httpService.PostAsync<Survey, Survey>("/api/v1/surveys", CurrentSurvey);

                        if (CurrentSurvey.QuestionsAnswers != null && CurrentSurvey.QuestionsAnswers.Any())
                        {
                            foreach (var answer in CurrentSurvey.QuestionsAnswers)
                            {
                                // Local answer rows are deleted only after the post returned
                                // without throwing. A failed post leaves them for SendActivities.
                                await questionsAnswersRepository.RemoveAsync(answer);
                            }
                        }
                        CurrentSurvey.IsUploaded = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Debugger.Break();

                // A 401 is retried once after a token refresh. Any other HTTP error, or a second
                // 401, leaves the survey not uploaded with nothing reported. Errors that are not
                // HTTP errors are sent as an analytics event carrying the survey as JSON.
                if (ex is HttpRequestException)
                {
                    if (!retried && ex.Message.StartsWith("401") && HasConnection())
                    {
                        await _authenticationService.RefreshTokenAsync();
                        await UploadSurvey(true);
                    }
                }
                else
                {
                    Dictionary<string, string> crashMessage = new Dictionary<string, string>();
                    crashMessage.Add("Message", ex.Message);
                    crashMessage.Add("Survey", JsonConvert.SerializeObject(CurrentSurvey));
                    Analytics.TrackEvent("Upload survey", crashMessage);
                }
            }
        }

        /// <summary>
        /// Posts the pending OTP records generated on today's local date and marks each record the
        /// server acknowledges by refId as uploaded. Records from earlier days stay pending for
        /// SendActivities.
        /// </summary>
        private async Task UploadOTPData(bool retried = false)
        {
            try
            {
                if (HasConnection())
                {
                    var otpdataRespository = _databaseService.GetRepository<OTP>();
                    var otpdata = await otpdataRespository.GetAllAsync(10000, 0, o => o.IsUploaded == false);
                    // Only the date part is compared, so a record generated at 23:59 on the
                    // previous day is left out.
                    var todaysOtpData = otpdata.Where(x => x.OTPGenerateTime.Date == DateTime.Today.Date);
                    var otpDataCollection = new OTPDataCollection();
                    otpDataCollection.OtpDataDetail = todaysOtpData.ToList();
                    if (todaysOtpData != null)
                    {
                        var result = await _httpService.PostAsync<OTPDataCollection, OTPDataSyncResult.Root>("/api/v1/otpdata", otpDataCollection);
                        if (result != null)
                        {
                            foreach (var otpupload in result.result)
                            {
                                var otp = todaysOtpData.FirstOrDefault(x => x.Id == otpupload.refId);

                                if (otp != null)
                                {
                                    // The record is deleted and saved again with IsUploaded true,
                                    // so later IsUploaded == false queries no longer return it.
                                    await otpdataRespository.RemoveAsync(otp);
                                    otp.IsUploaded = true;
                                    await otpdataRespository.SaveAsync(otp);
                                }
                            }
                            CurrentSurvey.IsUploaded = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debugger.Break();

                if (ex is HttpRequestException)
                {
                    if (!retried && ex.Message.StartsWith("401") && HasConnection())
                    {
                        await _authenticationService.RefreshTokenAsync();
                        await UploadOTPData(true);
                    }
                }
                else
                {
                    Dictionary<string, string> crashMessage = new Dictionary<string, string>();
                    crashMessage.Add("Message", ex.Message);
                    crashMessage.Add("OTP", JsonConvert.SerializeObject(CurrentSurvey));
                    Analytics.TrackEvent("Upload otp data", crashMessage);
                }
            }
        }

        /// <summary>
        /// Discards the survey in memory only; this call saves, uploads and removes nothing.
        /// </summary>
        public Task CancelSurvey()
        {
            CurrentSurvey = null;

            return Task.FromResult(0);
        }

        /// <summary>
        /// Closes any open activity first, which also closes its survey and may run SendActivities,
        /// then builds a new one. A missing type, user, account or municipality is written as -1.
        /// The activity row is saved last, after its stock rows.
        /// </summary>
        public async Task NewActivity()
        {
            await CloseActivity();
            var activityRepository = _databaseService.GetRepository<Activity>();

            // Example: stored ids -4 and 7 give a minimum of -4, so the first new activity gets
            // -5. With an empty table the minimum over the appended 0 is 0, and the first id is
            // -1.
            if (_activityIdGenerator == 0)
            {
                var list = await activityRepository.GetAllAsync(10000, 0, null);
                _activityIdGenerator = list.Select(a => a.Id).Append(0).Min();
            }

            CurrentActivity = new Activity
            {
                Id = --_activityIdGenerator,
                StartTimeActivity = DateActivity.Add(StartTime),
                DateActivity = DateActivity.Add(StartTime),
                EndTimeActivity = minDateTimeOffset,
                ActivityTypeId = CurrentActivityType == null ? -1 : CurrentActivityType.Id,
                UserId = UserIdentity == null ? -1 : UserIdentity.Id,
                AccountId = Account == null ? -1 : Account.Id,
                ActivityGuid = Guid.NewGuid(),
                AmbassadorRouteId = AmbassadorRoute?.Id,
                MunicipalityId = Municipality == null ? -1 : Municipality.Id
            };
            // UpdatedId equals the local Id until an upload replaces it with the server id.
            // SendActivities finds an activity's surveys by this value.
            CurrentActivity.UpdatedId = CurrentActivity.Id;

            //CREATE ALL SELECTABLE PRODUCTS STOCKS
            try
            {
                var stockAnalysisRepository = _databaseService.GetRepository<StockAnalysis>();
                var existingStock = await stockAnalysisRepository.GetAllAsync(10000, 0, o => o.ActivityId == CurrentActivity.Id);
                // One stock row is created for each product flagged IsSOLVATIAProduct, starting as
                // in stock. The check skips this step if rows already exist for this local
                // activity id.
                if (!existingStock.Any())
                {
                    List<StockAnalysis> stock = new List<StockAnalysis>();

                    var productRepository = _databaseService.GetRepository<Product>();
                    var products = await productRepository.GetAllAsync(10000, 0, null);

                    // The stock id counter moves below every stored stock row's id, also those the
                    // stock count added since.
                    _stocksIdGenerator = Math.Min(_stocksIdGenerator, (await stockAnalysisRepository.GetAllAsync(10000, 0, null)).Select(o => o.Id).Append(0).Min());

                    var solvatiaProducts = products.Where(o => o.IsSOLVATIAProduct);
                    foreach (var item in solvatiaProducts)
                    {
                        var analysis = new StockAnalysis
                        {
                            ActivityId = CurrentActivity.Id,
                            OutOfStock = false,
                            Id = --_stocksIdGenerator,
                            ProductId = item.Id
                        };

                        stock.Add(analysis);

                        await stockAnalysisRepository.Save(analysis).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // A stock failure is reported but does not stop the activity from being saved.
                // Rows saved before the failure stay stored.
                Crashes.TrackError(ex,
                                    new Dictionary<string, string>
                                    {
                                            {
                                                "NEWACTIVITY - StockAnalysis ",
                                                Newtonsoft.Json.JsonConvert.SerializeObject(CurrentActivity,
                                                                                            Newtonsoft.Json.Formatting.None)
                                            }
                                    });
            }

            await activityRepository.Save(CurrentActivity).ConfigureAwait(false);
        }

        /// <summary>
        /// Needs CurrentActivityType and the other session selections to be set beforehand, because
        /// NewActivity copies them and CloseSurvey reads the activity type.
        /// </summary>
        public async Task NewSurvey(bool informVM = false)
        {
            if (CurrentActivity == null)
                await NewActivity();

            if (CurrentSurvey != null)
                await CloseSurvey();

            if (_surveyIdGenerator == 0)
            {
                var list = await _databaseService.GetRepository<Survey>().GetAllAsync(10000, 0, null);
                // Seeded the same way as the activity counter: the lowest stored survey id, or 0,
                // then pre-decremented.
                _surveyIdGenerator = list.Select(a => a.Id).Append(0).Min();
            }

            // SurveyCode is today's local date as eight digits, year first, then a hyphen and the
            // account code. Nothing follows the hyphen when no account is set.
            string accountCode = Account == null ? "" : Account.Code;

            CurrentSurvey = new Survey
            {
                Id = --_surveyIdGenerator,
                Activity = CurrentActivity,
                ActivityId = CurrentActivity.Id,
                SurveyGuid = Guid.NewGuid(),
                RealDateTimeActivity = DateTimeOffset.Now,
                LastExportedDate = minDateTimeOffset,
                SurveyCode = DateTime.Today.ToString("yyyyMMdd") + "-" + accountCode,
                Start_Latitude = Latitude,
                Start_Longitude = Longitude,
            };

            CurrentSurvey.ConfigurableField1Answer = minDateTime;

            IsNewSurvey = true;
            // Assigned after CurrentSurvey exists so that the setter writes ProposedProductId into
            // the new survey.
            ProposedProduct = DefaultCurrentActivityTypeProduct;
            ProposedSubBrand = DefaultCurrentActivityTypeSubBrand;
            ProposedProducts = null;
            CriteriaProductId = null;
            DefaultProposedProductMaxCriteria = null;
        }

        /// <summary>
        /// When not cancelling, it makes sure the activity is uploaded, points the survey at the
        /// activity's current id and tries the upload. A survey that fails to upload has its
        /// answers saved and is queued on the activity. The survey row is saved either way, then
        /// today's OTP data is sent. When cancelling, nothing is saved and OnNewSurvey(true) fires.
        /// In every case CurrentSurvey ends as null.
        /// </summary>
        public async Task CloseSurvey(bool cancelInterview = false)
        {
            if (!cancelInterview && CurrentSurvey != null)
            {
                //Upload Activity
                var surveyRepository = _databaseService.GetRepository<Survey>();
                var answersRepository = _databaseService.GetRepository<QuestionAnswer>();

                // CurrentActivity and CurrentActivityType are dereferenced without checks here, so
                // both must be set whenever a survey is open.
                if (!CurrentActivity.IsUploaded)
                    await UploadActivity();

                // After a successful upload this is the server id (512 in the earlier example).
                // Offline, it is still the local id (-3), which SendActivities matches through
                // UpdatedId.
                CurrentSurvey.ActivityId = CurrentActivity.UpdatedId;

                if (CurrentActivityType.UseDefaultDistributionChannel)
                {
                    CurrentSurvey.DefaultDistributionChannelId = DistributionChannelName?.Id;
                    CurrentSurvey.DefaultDistributionChannelName = DistributionChannelName?.Name;
                }

                await UploadSurvey();

                if (!CurrentSurvey.IsUploaded)
                {
                    if (CurrentActivity.Surveys == null)
                        CurrentActivity.Surveys = new List<Survey>();

                    if (CurrentSurvey.QuestionsAnswers != null && CurrentSurvey.QuestionsAnswers.Any())
                    {
                        var answers = CurrentSurvey.QuestionsAnswers.ToList();
                        await answersRepository.SaveAsync(answers);
                    }

                    // The survey is kept here so the next successful UploadActivity stamps it with
                    // the server ActivityId and saves it as uploaded.
                    CurrentActivity.Surveys.Add(CurrentSurvey);
                }

                // Saved whether or not it was uploaded, so SendActivities can find it later by
                // ActivityId.
                await surveyRepository.Save(CurrentSurvey);
                await UploadOTPData();
            }

            if (cancelInterview) { OnNewSurvey?.Invoke(true); }

            CurrentSurvey = null;
        }

        /// <summary>
        /// Stamps the end time, replacing the 1970 placeholder. The survey is then dropped or
        /// closed, and the activity is saved and cleared with its account, municipality and route.
        /// When online, the token is refreshed and all stored activities are sent.
        /// </summary>
        public async Task CloseActivity(bool cancelInterview = false)
        {
            if (CurrentActivity != null)
            {
                CurrentActivity.EndTimeActivity = DateTimeOffset.Now;

                if (cancelInterview)
                    CurrentSurvey = null;
                else
                    await CloseSurvey();

                await _databaseService.GetRepository<Activity>().SaveAsync(CurrentActivity);
                CurrentActivity = null;
                Account = null;
                Municipality = null;
                AmbassadorRoute = null;

                if (HasConnection())
                {
                    await _authenticationService.RefreshTokenAsync();
                    await SendActivities(_databaseService, _httpService);
                }
            }
        }

        /// <summary>
        /// Returns null when no survey is open or it has no current product. Candidate rows are
        /// those for that product, filtered by the activity type's switching rule when it has one,
        /// or else by the activity type id. Among these, one row is chosen by age group, gender and
        /// the account's region.
        /// </summary>
        public async Task<SwitchBoardMatrix> GetValidSwitchBoardMatrix()
        {
            int productId = -1;
            int activityTypeId = -1;

            try
            {
                if (CurrentSurvey == null || !CurrentSurvey.CurrentProductId.HasValue)
                    return null;

                productId = CurrentSurvey.CurrentProductId.Value;
                activityTypeId = CurrentActivityType.Id;

                var switchBoardDataMatrix = await _databaseService.GetRepository<SwitchBoardMatrix>().GetAllAsync(10000, 0, null);
                SwitchBoardMatrix switchBoardMatrix = null;

                IEnumerable<SwitchBoardMatrix> filteredSwitchBoardMatrix = null;
                if (CurrentActivityType.SwitchingRuleId.HasValue)
                {
                    filteredSwitchBoardMatrix = switchBoardDataMatrix.Where(c =>
                    {
                        return c.CurrentProductId == productId && c.SwitchingRuleId == CurrentActivityType.SwitchingRuleId.Value;
                    });
                }
                else
                {
                    filteredSwitchBoardMatrix = switchBoardDataMatrix.Where(c =>
                    {
                        return c.CurrentProductId == productId && c.ActivityTypeId == activityTypeId;
                    });
                }

                // Any value other than Gender.Man is matched as "Woman".
                string gender = CurrentSurvey.SwitchBoardGender == Gender.Man ? "Man" : "Woman";

                // A null Age, empty Gender or null RegionId acts as a wildcard, but not in every
                // combination. Take a survey with age group X, gender Man and account region 4.
                // The row (X, "Man", null) matches through the second case. The row (null, "Man",
                // null) is rejected, because a null row region only matches freely when the row's
                // age is set and its gender matches. Otherwise the account's region must also be
                // null. A row with all three empty never matches here.
                var selectedDataMatrix = filteredSwitchBoardMatrix.Where(c =>
                {
                    if (c.Age != null && c.Age == CurrentSurvey.AgeGroup &&
                                !String.IsNullOrEmpty(c.Gender) && c.Gender == gender &&
                                c.RegionId != null && c.RegionId == Account.RegionId)
                        return true;
                    else if (c.Age != null && c.Age == CurrentSurvey.AgeGroup &&
                               !String.IsNullOrEmpty(c.Gender) && c.Gender == gender &&
                                c.RegionId == null )
                        return true;
                    else if (c.Age != null && c.Age == CurrentSurvey.AgeGroup &&
                                String.IsNullOrEmpty(c.Gender) && c.RegionId != null &&
                                c.RegionId == Account.RegionId )
                        return true;
                    else if (c.Age == null && !String.IsNullOrEmpty(c.Gender) && c.Gender == gender &&
                                c.RegionId != null && c.RegionId == Account.RegionId)
                        return true;
                    else if (c.Age == null && !String.IsNullOrEmpty(c.Gender) && c.Gender == gender &&
                                c.RegionId == null && Account.RegionId == null)
                        return true;
                    else if (c.Age != null && c.Age == CurrentSurvey.AgeGroup &&
                               String.IsNullOrEmpty(c.Gender) && c.RegionId == null && 
                                Account.RegionId == null)
                        return true;
                    else if (c.Age == null && String.IsNullOrEmpty(c.Gender) && c.RegionId != null &&
                                c.RegionId == Account.RegionId)
                        return true;
                    else
                        return false;
                    });
                // When several rows match, those with a gender sort ahead of those without, then
                // those with an age ahead of those without. For example, (X, "", 4) loses to
                // (null, "Man", 4). The sort is stable, so rows that tie keep their stored order.
                if (selectedDataMatrix.Count() > 1)
                {
                    //first priority gender, second priotiy age
                    switchBoardMatrix = selectedDataMatrix.OrderByDescending(c => c.Gender).ThenByDescending(c => c.Age != null).FirstOrDefault();
                }
                else if (selectedDataMatrix.Count() == 1)
                {
                    switchBoardMatrix = selectedDataMatrix.FirstOrDefault();
                }
                else if (!selectedDataMatrix.Any())
                {
                    // Without a demographic match, the catch-all row with no age, gender or region
                    // is used.
                    switchBoardMatrix = filteredSwitchBoardMatrix.FirstOrDefault(c => c.Age == null && String.IsNullOrEmpty(c.Gender) && c.RegionId == null);
                }
                else
                {
                    switchBoardMatrix = null;
                }

                // As a last resort, the first candidate row for the product is returned regardless
                // of demographics. The result is null only when no candidate row exists.
                if (switchBoardMatrix == null)
                    switchBoardMatrix = filteredSwitchBoardMatrix.FirstOrDefault();

                return switchBoardMatrix;
            }
            catch (Exception ex)
            {
                Debugger.Break();
                Crashes.TrackError(ex,
                        new Dictionary<string, string>
                        {
                        {
                          "GetValidSwitchBoardMatrix()",
                          $"productId:{productId} activityTypeId:{activityTypeId}"
                        }
                        });
                return null;
            }
        }

        /// <summary>
        /// Needs CurrentActivityType to be set. The result is null when its ProductId is null or
        /// names no stored product.
        /// </summary>
        public async Task<Product> GetDefaultCurrentActivityTypeProduct()
        {
            var products = await _databaseService.GetRepository<Product>().GetAllAsync(10000, 0, null);
            return products.FirstOrDefault(p => p.Id == CurrentActivityType.ProductId);
        }

        /// <summary>
        /// Returns Product based on Parameters
        /// </summary>
        /// <param name="allProductsList">all products</param>
        /// <param name="matrixSelected">switchboard selected</param>
        /// <param name="stockAnalisys">Stock Analisys</param>
        /// <param name="productId">proposed product or alternative product</param>
        /// <returns></returns>
        public Product GetProduct(IEnumerable<Product> allProductsList,
                                                SwitchBoardMatrix matrixSelected,
                                                IEnumerable<StockAnalysis> stockAnalisys,
                                                int? productId)
        {
            // Returns null when no id is given, when the id is not in the list or the product is
            // inactive, or when a stock row marks the product out of stock.
            if (!productId.HasValue)
                return null;

            Product product = null;
            if (allProductsList != null)
            {
                product = allProductsList.FirstOrDefault(c => c.Id == productId && c.Inactive == false);
            }

            if (product == null)
                return null;

            if (stockAnalisys != null)//validar stockproduct
            {
                // A product with no stock row counts as in stock.
                if (CheckStockProposedProduct(product, stockAnalisys))
                {
                    product = null;
                }
            }

            return product;
        }

        private bool CheckStockProposedProduct(Product proposedProduct, IEnumerable<StockAnalysis> stockAnalisys)
        {
            var stockProposedProduct = stockAnalisys.FirstOrDefault(d => d.ProductId == proposedProduct.Id);
            return stockProposedProduct?.OutOfStock ?? false;
        }

        /// <summary>
        /// Tries the matrix's proposed product, then its alternative, then the activity type's
        /// default product. For example, with proposed 10 out of stock, alternative 11 inactive and
        /// default 12 active without a stock row, the result is 12. A null matrix skips straight to
        /// the default.
        /// </summary>
        public Product GetFinalProposedProduct(IEnumerable<Product> allProductsList,
                                                SwitchBoardMatrix matrixSelected,
                                                IEnumerable<StockAnalysis> stockAnalisys)
        {
            Product product = null;
            product = GetProduct(allProductsList, matrixSelected, stockAnalisys, matrixSelected?.ProposedProductId);

            if (product == null)
                product = GetProduct(allProductsList, matrixSelected, stockAnalisys, matrixSelected?.AlternativeProductId);

            if (product == null)
                product = GetProduct(allProductsList, matrixSelected, stockAnalisys, CurrentActivityType?.ProductId);

            return product;
        }

        /// <summary>
        /// Only full internet access counts; local or constrained network access counts as offline.
        /// </summary>
        private static bool HasConnection()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        /// <summary>
        /// Flushes everything stored on the device. First it posts accounts flagged Inactive and
        /// saves the server's reply. Then, for each stored activity, it attaches the pending
        /// surveys, answers and out-of-stock rows and posts the activity, deleting its local data
        /// on success. Then it posts pending OTP records, and finally reports the sync status.
        /// </summary>
        public static async Task SendActivities(IDatabaseService database, IHttpService httpService)
        {
            try
            {
                if (!HasConnection() )
                    return;

                var activitiesRepository = database.GetRepository<Activity>();
                var surveysRepository = database.GetRepository<Survey>();
                var questionsAnswersRepository = database.GetRepository<QuestionAnswer>();
                var stockRepository = database.GetRepository<StockAnalysis>();
                var accountsRepository = database.GetRepository<Account>();
                var otpdataRespository = database.GetRepository<OTP>();
                var activities = await activitiesRepository.GetAllAsync(10000, 0, null);
                var userId = activities.FirstOrDefault().UserId;
                var multipleErrors = false;

                var accounts = await accountsRepository.GetAllAsync(10000, 0, null);
                if (accounts != null && accounts.Any())
                {
                    // Each account is posted with Inactive cleared, and the returned account is
                    // saved. A failure marks the sync as failed and moves on to the next account.
                    foreach (var account in accounts.Where(a => a.Inactive))
                    {
                        try
                        {
                            account.Inactive = false;
                            var result = await httpService.PostAsync<Account, Account>("/api/v1/accounts", account);
                            await accountsRepository.SaveAsync(result);
                        }
                        catch (Exception ex)
                        {
                            Debugger.Break();
                            multipleErrors = true;
                            Crashes.TrackError(ex,
                                   new Dictionary<string, string>
                                   {
                                            {
                                                "ACCOUNT",
                                                JsonConvert.SerializeObject(account,
                                                                            Formatting.None)
                                            }
                                   });
                        }
                    }
                }

                foreach (var activity in activities)
                {
                    try
                    {
                        // Maps a local account id to the server account with the same name, for
                        // example from -2 to 40, compared case-sensitively. The list was read
                        // before the account posts above, so only accounts that already had a
                        // positive id when it was loaded can match.
                        if (activity.AccountId <= 0)
                        {
                            var localAccount = accounts.FirstOrDefault(c => c.Id == activity.AccountId);
                            if (localAccount != null && !string.IsNullOrEmpty(localAccount.Name))
                            {
                                var existingAccount = accounts.FirstOrDefault(c => c.Id > 0 && c.Name.Equals(localAccount.Name));
                                if (existingAccount != null)
                                {
                                    activity.AccountId = existingAccount.Id;
                                }
                            }
                        }

                        // Surveys are matched by UpdatedId, so both uploaded and queued surveys of
                        // this activity are found. Only those not yet uploaded are sent, but all
                        // matched surveys are deleted after the post.
                        var surveys = await surveysRepository.GetAllAsync(10000, 0, null);
                        var surveysList = surveys.Where(o => o.ActivityId == activity.UpdatedId);

                        activity.Surveys = surveysList.Where(s => !s.IsUploaded).ToList();
                        if (activity.Surveys.Any())
                        {
                            foreach (var survey in activity.Surveys)
                            {
                                var answers = await questionsAnswersRepository.GetAllAsync(10000, 0, o => o.SurveyId == survey.Id);
                                survey.QuestionsAnswers = answers.ToList();
                            }
                        }

                        // Only out-of-stock rows are sent; all of the activity's rows are removed
                        // once the post succeeds.
                        var stock = await stockRepository.GetAllAsync(10000, 0, o => o.ActivityId == activity.Id);
                        activity.StockAnalysis = stock.Where(o => o.OutOfStock).ToList();

                        // An unset end time becomes five minutes after the latest survey's real
                        // time, or now when the activity has no survey.
                        if (DateTime.Compare(activity.EndTimeActivity.Date, minDateTimeOffset.Date) <= 0)
                        {
                            var survey = surveysList.OrderByDescending(s => s.RealDateTimeActivity).FirstOrDefault();
                            if (survey != null)
                            {
                                activity.EndTimeActivity = survey.RealDateTimeActivity.AddMinutes(5);
                            }
                            else
                            {
                                activity.EndTimeActivity = DateTimeOffset.Now;
                            }
                        }

                        // An activity already known to the server is sent as a copy carrying the
                        // server id. The stored row keeps its local Id, which the stock lookup
                        // above and the RemoveAsync below depend on.
                        if (activity.IsUploaded)
                        {
                            var clonedActivity = (Activity)activity.Clone();
                            clonedActivity.Id = activity.UpdatedId;
                            await httpService.PostAsync<Activity>("/api/v1/activities", clonedActivity);
                        }
                        else
                        {
                            await httpService.PostAsync<Activity>("/api/v1/activities", activity);
                        }

                        // Deletion starts only after the post succeeded. If the post throws, the
                        // catch below leaves all of this activity's data stored for the next sync.
                        foreach (var survey in surveysList)
                        {
                            await surveysRepository.RemoveAsync(survey);
                        }

                        // A failure while deleting answers or stock rows is reported, but the
                        // activity row is still removed.
                        try
                        {
                            List<QuestionAnswer> allanswer = new List<QuestionAnswer>();
                            foreach (var survey in surveysList)
                            {
                                if (survey.QuestionsAnswers != null && survey.QuestionsAnswers.Any())
                                {
                                    allanswer.AddRange(survey.QuestionsAnswers);
                                }
                            }

                            if (allanswer.Any())
                            {
                                foreach (var answer in allanswer)
                                {
                                    await questionsAnswersRepository.RemoveAsync(answer);
                                }
                            }

                            foreach (var analysis in stock)
                            {
                                await stockRepository.RemoveAsync(analysis);
                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                        }

                        await activitiesRepository.RemoveAsync(activity);
                    }
                    catch (Exception ex)
                    {
                        // One failing activity marks the sync as failed and does not stop the
                        // remaining activities.
                        multipleErrors = true;
                        Crashes.TrackError(ex,
                                           new Dictionary<string, string>
                                           {
                                                {"Date", activity.DateActivity.ToString()},
                                           {"StartTime", activity.StartTimeActivity.ToString()},
                                           {"AccountID", activity.AccountId.ToString()},
                                           {"MunicipalityId", activity.MunicipalityId.ToString()},
                                           {"ActivityTypeId", activity.ActivityTypeId.ToString()},
                                           {"Number of Surveys", activity.Surveys.Count().ToString()},
                                           });
                    }
                }

                var storedOtpData = await otpdataRespository.GetAllAsync(10000, 0, null);
                // Unlike UploadOTPData, this sends all pending records whatever their date. The
                // reply is read as UploadOTPData reads it, by refId.
                var otpdata = storedOtpData.Where(o => o.IsUploaded == false);
                var otpDataCollection = new OTPDataCollection();
                otpDataCollection.OtpDataDetail = otpdata.ToList();
                if (otpdata != null)
                {
                    var result = await httpService.PostAsync<OTPDataCollection, OTPDataSyncResult.Root>("/api/v1/otpdata", otpDataCollection);
                    if (result != null)
                    {
                        // Each acknowledged record is deleted and saved again with IsUploaded
                        // true, as in UploadOTPData.
                        foreach (var otpupload in result.result)
                        {
                            var otp = otpdata.FirstOrDefault(x => x.Id == otpupload.refId);
                            await otpdataRespository.RemoveAsync(otp);
                            otp.IsUploaded = true;
                            await otpdataRespository.SaveAsync(otp);
                        }
                    }
                }

                // "FAILURE" when any account or activity failed, otherwise "SUCCESS". An exception
                // in the OTP step jumps to the outer catch, so no status is sent for that run.
                var parameters = new Dictionary<string, string>();
                parameters.Add("error", multipleErrors ? "FAILURE" : "SUCCESS");

                await httpService.PostFormAsync<JObject>("/api/v1/users/syncstatus", parameters);
            }
            catch (Exception ex)
            {
                Debugger.Break();
                Crashes.TrackError(ex);
            }
        }
    }
}
