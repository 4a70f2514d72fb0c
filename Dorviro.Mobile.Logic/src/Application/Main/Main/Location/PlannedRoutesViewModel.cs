/*
 * Builds the list of planned ambassador route stops for the selected activity type and date.
 * Initialize resolves services through the main view model and registers callbacks on the activity
 * type and date selections. Each later change, and each navigation, reloads the route. A reload
 * clears the shown rows and the interview's current route, finds the matching route, loads its
 * stops, accounts and municipalities from the local database, and publishes sorted rows on the
 * main thread. Initialize must run before any reload, because it sets the services that reloading
 * uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using AmbassadorRoute = Dorviro.Mobile.Data.Entities.Models.AmbassadorRoute;
using Municipality = Dorviro.Mobile.Data.Entities.Models.Municipality;

namespace Dorviro.Mobile.Logic.Application.Main.Main.Location
{
    using Account = Dorviro.Mobile.Data.Entities.Models.Account;

    public class PlannedRoutesViewModel : BindableViewModel
    {
        /// <summary>
        /// Starts as an empty collection so bindings have a list before the first load.
        /// </summary>
        private ObservableCollection<AmbassadorAccountViewModel> _ambassadorAccountsToShow = new ObservableCollection<AmbassadorAccountViewModel>();
        /// <summary>
        /// Starts true so the empty state shows until a route with stops is published.
        /// </summary>
        private bool _ambassadorAccountsAreEmpty = true;
        private ITranslationService _t;
        private ThemeService _theme;

        public ITranslationService T
        {
            get => _t;
            protected set
            {
                _t = value;
                OnPropertyChanged();
            }
        }
        public ThemeService Theme
        {
            get => _theme;
            set
            {
                _theme = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Supplies the dependency service, translations, activity selections and location view
        /// model used below.
        /// </summary>
        protected MainViewModel MainViewModel { get; set; }
        protected IDatabaseService DatabaseService { get; set; }
        protected InterviewService Interview { get; set; }

        public ObservableCollection<AmbassadorAccountViewModel> AmbassadorAccountsToShow
        {
            get => _ambassadorAccountsToShow;
            set
            {
                _ambassadorAccountsToShow = value;
                OnPropertyChanged();
            }
        }
        public bool AmbassadorAccountsAreEmpty
        {
            get => _ambassadorAccountsAreEmpty;
            set
            {
                _ambassadorAccountsAreEmpty = value;
                OnPropertyChanged();
            }
        }

        public PlannedRoutesViewModel(MainViewModel mainViewModel)
        {
            MainViewModel = mainViewModel;
        }

        /// <summary>
        /// Finishes synchronously. The reloads happen later, inside the change callbacks it
        /// registers.
        /// </summary>
        public Task Initialize()
        {
            DatabaseService = MainViewModel.DependencyService.Get<IDatabaseService>();
            Interview = MainViewModel.DependencyService.Get<InterviewService>();
            Theme = MainViewModel.DependencyService.Get<ThemeService>();
            T = MainViewModel.T;

            MainViewModel.ActivityInformation.RegisterChange(nameof(ActivityInformationViewModel.ActivityTypeSelected), async () =>
            {
                await InitializeAmbassadorRoutes();
            });
            MainViewModel.ActivityInformation.RegisterChange(nameof(ActivityInformationViewModel.DateSelected), async () =>
            {
                await InitializeAmbassadorRoutes();
            });

            return Task.CompletedTask;
        }

        private async Task InitializeAmbassadorRoutes()
        {
            // Clearing first means the rows of a previous route disappear even when one of the
            // early returns below leaves nothing new to publish.
            Device.BeginInvokeOnMainThread(() =>
            {
                AmbassadorAccountsToShow = new ObservableCollection<AmbassadorAccountViewModel>();
                AmbassadorAccountsAreEmpty = true;
                Interview.AmbassadorRoute = null;
            });

            // Only activity types flagged with RelevantRouteFlag have planned routes. For any
            // other type the list stays empty.
            if (Interview.CurrentActivityType == null || !Interview.CurrentActivityType.RelevantRouteFlag)
            {
                return;
            }

            var activityTypeId = Interview.CurrentActivityType.Id;
            var userId = Interview.UserIdentity.Id;
            // All routes are loaded and filtered in memory. The visit date is compared after
            // conversion to device local time, so a visit is matched by its local calendar day. If
            // several routes match, FirstOrDefault takes the first one.
            var ambassadorRoutes = await DatabaseService.GetRepository<AmbassadorRoute>().GetAllAsync();
            var ambassadorRoute = ambassadorRoutes.Where(o => 
                o.ActivityTypeId == activityTypeId &&
                o.UserId == userId &&
                o.VisitDate.LocalDateTime.Date == Interview.DateActivity.Date).FirstOrDefault();

            if (ambassadorRoute == null)
            {
                return;
            }
            
            // The route is stored on the shared interview service before its stops are attached to
            // the same object on the next line.
            Interview.AmbassadorRoute = ambassadorRoute;
            ambassadorRoute.Accounts = (await DatabaseService.GetRepository<AmbassadorAccount>().GetAllAsync(filter: o => o.AmbassadorRouteId == ambassadorRoute.Id)).ToList();

            // Account ids are gathered so that all needed accounts come back in a single filtered
            // query.
            var accountsIds = ambassadorRoute.Accounts.Select(o => o.AccountId).ToList();
            var accounts = (await DatabaseService.GetRepository<Account>().GetAllAsync(filter: o => accountsIds.Contains(o.Id)))
                .ToList();

            var municipalitiesIds = ambassadorRoute.Accounts.Select(o => o.MunicipalityId).ToList();
            var municipalities = (await DatabaseService.GetRepository<Municipality>().GetAllAsync(filter: o => municipalitiesIds.Contains(o.Id)))
                .ToList();

            Device.BeginInvokeOnMainThread(()=> {
                // Each row is given the rows of this list, so selecting one deselects the others.
                var rows = new List<AmbassadorAccountViewModel>();
                rows.AddRange(
                ambassadorRoute.Accounts.Select(a =>
                {
                    // A stop whose account is absent from the local database yields null and is
                    // dropped by the Where below.
                    var account = accounts.FirstOrDefault(o => o.Id == a.AccountId);
                    if (account == null)
                    {
                        return null;
                    }

                    // Municipality stays null when no loaded municipality matches the account.
                    var municipality = municipalities.FirstOrDefault(o => o.Id == account.MunicipalityId);

                    // The row receives the shared list before AddRange has finished filling it. It
                    // holds that list, which receives every row by the time this block ends.
                    return new AmbassadorAccountViewModel(rows, MainViewModel.Location)
                    {
                        AccountId = a.AccountId,
                        Account = account,
                        Municipality = municipality,
                        Sequence = a.Sequence,
                        ProposedTime = a.ProposedTime,
                        AmbassadorRouteId = a.AmbassadorRouteId,
                        AmbassadorAccountId = a.Id,
                        AccountAddress = account.Name + ", " + account.Address + "," + account.MunicipalityName,
                        Navigated = a.Visited
                    };
                })
                .Where(o => o != null)
                    .OrderBy(o => o.Sequence));
                // A new collection is assigned, so the property setter raises a change
                // notification instead of relying on item events.
                AmbassadorAccountsToShow = new ObservableCollection<AmbassadorAccountViewModel>(rows);

                // Computed after filtering, so a route whose accounts are all missing still shows
                // as empty.
                AmbassadorAccountsAreEmpty = AmbassadorAccountsToShow.Count == 0;
            });
        }

        /// <summary>
        /// The parameter is ignored. Each navigation simply reloads the route for the current
        /// selections.
        /// </summary>
        public async Task OnNavigated(object parameter)
        {
            await InitializeAmbassadorRoutes();
        }
    }
}
