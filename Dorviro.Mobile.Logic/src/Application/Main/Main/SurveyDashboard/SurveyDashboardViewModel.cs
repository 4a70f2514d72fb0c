/*
 * Builds today's dashboard from local storage. InitializeAsync resolves the database service once
 * and runs InitializeSurvey, which walks every stored activity, counts the finished surveys dated
 * today and tallies the product each of today's surveys points to. The tallies become rows in
 * SurveyData, one per product id with its count. The same pass deletes activities that have no
 * surveys, and any failure ends in a generic error dialog.
 */
using System.Data.Common;
using System.Windows.Input;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Common;
using System;
using System.Collections.ObjectModel;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Xamarin.Essentials;
using System.Collections.Generic;
using System.Linq;
using Dorviro.Mobile.Core.Extensions;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Main.Main.SurveyDashboard.Model;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Task = System.Threading.Tasks.Task;
using Dorviro.Mobile.Storage.Core.Repositories;

namespace Dorviro.Mobile.Logic.Application.Main.Main.SurveyDashboard
{
    using Account = Dorviro.Mobile.Data.Entities.Models.Account;
    using Activity = Dorviro.Mobile.Data.Entities.Models.Activity;

    [ScreenKey("SurveyDashboardViewModel")]
    public class SurveyDashboardViewModel : ThemableViewModel
    {
        private IDialogService _dialogService;
        private readonly IHttpService _httpService;
        private readonly IAuthenticationService _authenticationService;

        /// <summary>
        /// Both are resolved in InitializeAsync, not in the constructor, so they stay null until it
        /// runs.
        /// </summary>
        protected InterviewService Interview { get; set; }
        protected IDatabaseService Database { get; set; }

        public DateTime _surveyDate;
        public DateTime SurveyDate
        {
            get => _surveyDate;
            set
            {
                _surveyDate = value;
                OnPropertyChanged(nameof(SurveyDate));
            }
        }
        
        /// <summary>
        /// Set after InitializeSurvey returns, including when that method caught an error and
        /// showed the dialog, so later calls skip the pass.
        /// </summary>
        private bool _initialized;
        public int _finishedInterviews;

        public int FinishedInterviews
        {
            get => _finishedInterviews;
            set
            {
                _finishedInterviews = value;
                OnPropertyChanged(nameof(FinishedInterviews));
            }
        }
        
        public ObservableCollection<SurveyDashboardActivityModel> SurveyData
        {
            get => _surveyData;
            set
            {
                _surveyData = value;
                OnPropertyChanged(nameof(SurveyData));
            }
        }
        
        /// <summary>
        /// The expression body builds a new command on each read, and it can always execute.
        /// </summary>
        public ICommand BackCommand => new AsyncRelayCommand(OnBackAsync, () => true, this);
        private ObservableCollection<SurveyDashboardActivityModel> _surveyData = new ObservableCollection<SurveyDashboardActivityModel>();

        public SurveyDashboardViewModel(IDialogService dialogService, IHttpService httpService, IAuthenticationService authenticationService)
        {
            _dialogService = dialogService;
            _httpService = httpService;
            _authenticationService = authenticationService;
        }

        public override async Task InitializeAsync()
        {
            if (_initialized) return;
            Interview = DependencyService.Get<InterviewService>();
            Database = DependencyService.Get<IDatabaseService>();

                await InitializeSurvey();

            _initialized = true;
        }

        public async Task InitializeSurvey()
        {
            // Rows reach SurveyData only at the end, so an exception mid-pass leaves SurveyData
            // unchanged.
            var surveyDataRecords = new List<SurveyDashboardActivityModel>();
           
            try
            {
                var activityRepository = Database.GetRepository<Activity>();
                var accountRepository = Database.GetRepository<Account>();
                var surveyRepository = Database.GetRepository<Survey>();
                var productRepository = Database.GetRepository<Product>();
                
                var activityList = await activityRepository.GetAllAsync(10000, 0);
                SurveyDate = DateTime.Today;
                // Reset on each run, while SurveyData is appended to, not replaced, so a second
                // run adds the rows again.
                FinishedInterviews = 0;
                
                if (activityList !=null && activityList.Any())
                {
                    var productList = new List<int>();
                
                    foreach (var act in activityList)
                    {
                        var surveysByActivity = await  surveyRepository.GetAllAsync(10000, 0, t => t.ActivityId == act.UpdatedId);
                        // Counts only surveys with Unfinished false, but the product tally below
                        // has no such filter.
                        FinishedInterviews += await surveyRepository.Count(o =>
                            o.ActivityId == act.UpdatedId && o.Unfinished==false && o.RealDateTimeActivity.AddHours(6).Date.Equals((SurveyDate)));
                        if (surveysByActivity != null && surveysByActivity.Any())
                        {
                            foreach (var survey in surveysByActivity)
                            {
                                // The six-hour shift moves the day boundary: a survey at 20:00
                                // yesterday becomes 02:00 today and is included, while one at
                                // 19:00 today becomes 01:00 tomorrow and is not.
                                var timeSpan = new TimeSpan(6, 0, 0);
                                var time = survey.RealDateTimeActivity.Add(timeSpan);
                                if (time.Date.Equals(SurveyDate))
                                {
                                        // Takes the first product found, in this order:
                                        // CurrentProduct, CurrentProductId, CurrentProduct2Id,
                                        // CurrentProduct3Id. A survey with none adds nothing.
                                        if(survey.CurrentProduct != null)
                                            productList.Add(survey.CurrentProduct.Id);
                                        else if(survey.CurrentProductId != null)
                                            productList.Add(survey.CurrentProductId.Value);
                                        else if(survey.CurrentProduct2Id != null)
                                            productList.Add(survey.CurrentProduct2Id.Value);
                                        else if(survey.CurrentProduct3Id != null)
                                            productList.Add(survey.CurrentProduct3Id.Value);
                                    }
                                }
                                // An activity with at least one survey, dated today or not, skips
                                // the removal below.
                                continue;
                            }
                        // Reached only when the activity has no surveys at all.
                        await activityRepository.RemoveAsync(act);
                        }
                        // Ids 4, 7, 4 give product 4 with count 2 and product 7 with count 1.
                        foreach (var productCount in from n in productList group n by n into c select new { Product = c.Key, Count = c.Count() })
                        {
                            var product = await productRepository.GetAsync<int>(productCount.Product);
                            var record = new SurveyDashboardActivityModel
                            {   ProductName = product.Name,    Total = $"{productCount.Count}" };
                      surveyDataRecords.Add(record);
                        }
                    SurveyData.AddRange(surveyDataRecords);
                }
            }
            catch (Exception e)
            {
             
                // The same localized string fills both arguments, and the exception details are
                // not shown.
                await _dialogService.ShowMessage(T["lblError"], T["lblError"]);
            }
        }

        public async Task OnBackAsync()
        {
            // Does nothing when there is no page to return to.
            if (NavigationService.CanGoBack)
            {
                await NavigationService.GoBackAsync();
            }
        }

        private static bool HasConnection()
        {
            // Any NetworkAccess value other than Internet returns false.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
