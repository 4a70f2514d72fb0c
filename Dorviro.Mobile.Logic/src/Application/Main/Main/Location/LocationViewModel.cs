/*
 * Backs a screen where the user picks a city and then an active account in that city for the
 * current interview. Initialize must run first, since it takes the database, theme and interview
 * services from MainViewModel; OnNavigated then loads the cities and the contact field visibility
 * settings. Picking a city copies it into the interview, reloads that city's accounts and
 * refreshes the address fields; picking an account copies it into the interview and fills the
 * address and contact fields. Bound lists are changed inside Device.BeginInvokeOnMainThread so the
 * view sees them change on the UI thread.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Helpers;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Xamarin.Forms;
using DependencyResolver = Dorviro.Mobile.Core.DependencyResolver;

namespace Dorviro.Mobile.Logic.Application.Main.Main.Location
{
    using Account = Dorviro.Mobile.Data.Entities.Models.Account;

    /// <summary>
    /// The constructor reads this key by reflection to initialize the translation service, so
    /// without the attribute GetCustomAttribute returns null and the constructor throws a
    /// NullReferenceException.
    /// </summary>
    [ScreenKey("LocationActivity")]
    public class LocationViewModel : BindableViewModel
    {
        private ITranslationService _t;
        public ITranslationService T
        {
            get => _t;
            protected set
            {
                _t = value;
                OnPropertyChanged(nameof(T));
            }
        }

        /// <summary>
        /// Initialize pulls the database, theme and interview services from this view model's
        /// DependencyService, so it must be set before Initialize runs.
        /// </summary>
        public MainViewModel MainViewModel { get; set; }
        protected IDatabaseService DatabaseService { get; set; }

        private ThemeService _theme;
        public ThemeService Theme
        {
            get => _theme;
            set
            {
                _theme = value;
                OnPropertyChanged(nameof(Theme));
            }
        }

        /// <summary>
        /// These three flags start false, so the contact name, phone and observations stay hidden
        /// until OnNavigated finds a ConfigurableFields row that turns them on.
        /// </summary>
        private bool _isContactNameVisible;
        public bool IsContactNameVisible
        {
            get => _isContactNameVisible;
            set
            {
                _isContactNameVisible = value;
                OnPropertyChanged(nameof(IsContactNameVisible));
            }
        }

        private bool _isContactPhoneVisible;
        public bool IsContactPhoneVisible
        {
            get => _isContactPhoneVisible;
            set
            {
                _isContactPhoneVisible = value;
                OnPropertyChanged(nameof(IsContactPhoneVisible));
            }
        }

        private bool _isContactObservationsVisible;
        public bool IsContactObservationsVisible
        {
            get => _isContactObservationsVisible;
            set
            {
                _isContactObservationsVisible = value;
                OnPropertyChanged(nameof(IsContactObservationsVisible));
            }
        }

        /// <summary>
        /// Null until Initialize runs, which is why ValidateMunicipality and ValidateAccount check
        /// it before writing to it.
        /// </summary>
        protected InterviewService Interview { get; set; }

        private Municipality _municipalitySelected;

        /// <summary>
        /// The setter itself accepts null, and InitializeMunicipality relies on that to drop a
        /// selected city that is no longer listed.
        /// </summary>
        [Required(ErrorMessage = @"Select a City")]
        public Municipality MunicipalitySelected
        {
            get => _municipalitySelected;
            set
            {
                _municipalitySelected = value;
                OnPropertyChanged(nameof(MunicipalitySelected));
            }
        }

        /// <summary>
        /// InitializeMunicipality clears and refills this same instance, while the account list
        /// below is replaced outright.
        /// </summary>
        private ObservableRangeCollection<Municipality> _municipalitiesToShow = new ObservableRangeCollection<Municipality>();
        public ObservableRangeCollection<Municipality> MunicipalitiesToShow
        {
            get => _municipalitiesToShow;
            set
            {
                _municipalitiesToShow = value;
                OnPropertyChanged(nameof(MunicipalitiesToShow));
            }
        }

        /// <summary>
        /// Set false each time the city list is reloaded and true once a selected city's accounts
        /// have been fetched; clearing the city leaves it at its last value.
        /// </summary>
        private bool _hasMunicipality;
        public bool HasMunicipality
        {
            get => _hasMunicipality;
            set
            {
                _hasMunicipality = value;
                OnPropertyChanged(nameof(HasMunicipality));
            }
        }

        /// <summary>
        /// When true, the next InitializeAccounts completion keeps the current account list and
        /// selection instead of reloading them, then sets the field back to false.
        /// </summary>
        public bool SkipSelectedAccountUpdate = false;
        private Account _accountSelected;

        [Required(ErrorMessage = @"Select an Account")]
        public Account AccountSelected
        {
            get => _accountSelected;
            set
            {
                _accountSelected = value;
                OnPropertyChanged(nameof(AccountSelected));
            }
        }

        /// <summary>
        /// InitializeAccounts and InitializeAddressData assign a new collection here instead of
        /// clearing it, so the setter's change notification is what makes the view rebind.
        /// </summary>
        private ObservableRangeCollection<Account> _accountsToShow = new ObservableRangeCollection<Account>();
        public ObservableRangeCollection<Account> AccountsToShow
        {
            get => _accountsToShow;
            set
            {
                _accountsToShow = value;
                OnPropertyChanged(nameof(AccountsToShow));
            }
        }

        /// <summary>
        /// Read once when the view model is built; the resource value must be a hex color string
        /// that Color.FromHex can parse.
        /// </summary>
        private Color _accountTextColor = Color.FromHex(Resources.GetResourceValue(Constants.TextColor).ToString());
        public Color AccountTextColor
        {
            get => _accountTextColor;
            set
            {
                _accountTextColor = value;
                OnPropertyChanged(nameof(AccountTextColor));
            }
        }

        private string _accountAddress;
        public string AccountAddress
        {
            get => _accountAddress;
            set
            {
                _accountAddress = value;
                OnPropertyChanged(nameof(AccountAddress));
            }
        }

        private string _accountRegionName;
        public string AccountRegionName
        {
            get => _accountRegionName;
            set
            {
                _accountRegionName = value;
                OnPropertyChanged(nameof(AccountRegionName));
            }
        }

        private string _postalCode;
        public string PostalCode
        {
            get => _postalCode;
            set
            {
                _postalCode = value;
                OnPropertyChanged(nameof(PostalCode));
            }
        }

        private string _contactName;
        public string ContactName
        {
            get => _contactName;
            set
            {
                _contactName = value;
                OnPropertyChanged(nameof(ContactName));
            }
        }

        private string _contactPhone;
        public string ContactPhone
        {
            get => _contactPhone;
            set
            {
                _contactPhone = value;
                OnPropertyChanged(nameof(ContactPhone));
            }
        }

        private string _contactClassification;
        public string ContactClassification
        {
            get => _contactClassification;
            set
            {
                _contactClassification = value;
                OnPropertyChanged(nameof(ContactClassification));
            }
        }

        private string _contactObservations;
        public string ContactObservations
        {
            get => _contactObservations;
            set
            {
                _contactObservations = value;
                OnPropertyChanged(nameof(ContactObservations));
            }
        }

        public ICommand SeeMapCommand
        {
            get
            {
                return new AsyncRelayCommand(OnSeeMap);
            }
        }

        /// <summary>
        /// Opens the selected account in a maps query; with no account it does nothing and returns
        /// a completed task.
        /// </summary>
        public Task OnSeeMap()
        {
            if (AccountSelected == null) return Task.FromResult(0);
            string uri;
            // A zero latitude or longitude counts as having no coordinates, so the query falls
            // back to the address and postal code, each escaped and with null taken as empty; for
            // example the address "Main St 5" is sent as "Main%20St%205".
            if (AccountSelected.Latitude == 0 || AccountSelected.Longitude == 0)
                uri = $"http://maps.google.com/maps?q={Uri.EscapeDataString(AccountSelected.Address ?? string.Empty)},{Uri.EscapeDataString(AccountSelected.PostalCode ?? string.Empty)}";
            else
                uri = string.Format(CultureInfo.InvariantCulture, "http://maps.google.com/maps?q=loc:{0},{1}({2})",
                    AccountSelected.Latitude.ToString(new CultureInfo("en-US")),
                    AccountSelected.Longitude.ToString(new CultureInfo("en-US")), AccountSelected.Name ?? string.Empty);
            // Device.OpenUri hands the URI to the platform to open; the method does no
            // asynchronous work, so it returns an already completed task.
            Device.OpenUri(new Uri(uri));
            return Task.FromResult(0);
        }


        private int? _ambassadorAccountIdSelected;
        public int? AmbassadorAccountIdSelected
        {
            get => _ambassadorAccountIdSelected;
            set
            {
                _ambassadorAccountIdSelected = value;
                OnPropertyChanged(nameof(AmbassadorAccountIdSelected));
            }
        }

        /// <summary>
        /// Only the translation service comes from the global DependencyResolver here; every other
        /// service waits for Initialize.
        /// </summary>
        public LocationViewModel(MainViewModel mainViewModel)
        {
            MainViewModel = mainViewModel;
            T = DependencyResolver.Current.Get<ITranslationService>();
            T.Initialize(GetType().GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>().ScreenKey);
        }

        /// <summary>
        /// Takes the services from the main view model and wires the city and outlet choices to
        /// the interview, the outlet list and the address fields.
        /// </summary>
        public Task Initialize()
        {
            DatabaseService = MainViewModel.DependencyService.Get<IDatabaseService>();
            Theme = MainViewModel.DependencyService.Get<ThemeService>();
            Interview = MainViewModel.DependencyService.Get<InterviewService>();
            // Handlers are passed in this order: the interview gets the new city before the
            // account list and address fields are refreshed; an account change skips the list
            // reload.
            RegisterChange(nameof(MunicipalitySelected), ValidateMunicipality, InitializeAccounts, InitializeAddressData);
            RegisterChange(nameof(AccountSelected), ValidateAccount, InitializeAddressData);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Loads the cities before the field settings; only the first ConfigurableFields row is
        /// used, and with no rows the visibility flags keep their current values.
        /// </summary>
        public async Task OnNavigated(object parameter)
        {
            await InitializeMunicipality();
            var configuration = await DatabaseService.GetRepository<ConfigurableFields>().GetAllAsync(10000, 0);
            var config = configuration.FirstOrDefault();
            if (config != null)
            {
                IsContactNameVisible = config.SelectedContactName;
                IsContactPhoneVisible = config.SelectedContactPhone;
                IsContactObservationsVisible = config.SelectedContactObservations;
            }
        }

        /// <summary>
        /// Refills the city list sorted by name on the UI thread and keeps the current selection
        /// only if a city with the same Name is still present.
        /// </summary>
        private async Task InitializeMunicipality()
        {
            var municipalities = await DatabaseService.GetRepository<Municipality>().GetAllAsync(10000, 0);
            Device.BeginInvokeOnMainThread(() =>
            {
                MunicipalitiesToShow.Clear();
                MunicipalitiesToShow.AddRange(municipalities.OrderBy(o => o.Name));
                if (MunicipalitySelected != null)
                {
                    // Cities are matched by Name, not by reference, so the old selected object
                    // stays selected if its name survives; on an empty list All returns true and
                    // the selection is cleared, which fires the city's registered change handlers.
                    if (MunicipalitiesToShow.All(a => a.Name != MunicipalitySelected.Name))
                    {
                        MunicipalitySelected = null;
                    }
                }

                HasMunicipality = false;
            });
        }

        /// <summary>
        /// Reloads the accounts for the selected city; with no city it only swaps in an empty list
        /// and leaves HasMunicipality untouched.
        /// </summary>
        private async Task InitializeAccounts()
        {
            if (MunicipalitySelected == null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    AccountsToShow = new ObservableRangeCollection<Account>();
                });
                return;
            }
            // Only active accounts of the selected city are fetched; for a city with Id 7 that is
            // every account with MunicipalityId 7 and Inactive false.
            var accounts = await DatabaseService.GetRepository<Account>().GetAllAsync(10000, 0, account => (!account.Inactive && account.MunicipalityId == MunicipalitySelected.Id));
            Device.BeginInvokeOnMainThread(() =>
            {
                HasMunicipality = true;
                if (!SkipSelectedAccountUpdate)
                {
                    AccountsToShow = new ObservableRangeCollection<Account>();
                    AccountsToShow.AddRange(accounts.OrderBy(o => o.Name));
                    if (AccountSelected != null)
                    {
                        // Same Name-based check as for cities: if no listed account shares the
                        // selected account's name, including when the list is empty, the selection
                        // is cleared.
                        if (AccountsToShow.All(a => a.Name != AccountSelected.Name))
                        {
                            AccountSelected = null;
                        }
                    }
                }

                // The skip serves the one change of city a route row makes; later changes list
                // the city's outlets again.
                SkipSelectedAccountUpdate = false;
            });
        }

        /// <summary>
        /// The two null checks are independent, so with neither a city nor an account both the text
        /// fields and the account list are cleared.
        /// </summary>
        private Task InitializeAddressData()
        {
            if (AccountSelected == null)
            {
                // All seven displayed text fields are reset together, so no value from a previous
                // account is left on screen.
                Device.BeginInvokeOnMainThread(() =>
                {
                    AccountAddress = string.Empty;
                    AccountRegionName = string.Empty;
                    PostalCode = string.Empty;
                    ContactName = string.Empty;
                    ContactPhone = string.Empty;
                    ContactObservations = string.Empty;
                    ContactClassification = string.Empty;
                });
            }

            if (MunicipalitySelected == null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    AccountsToShow = new ObservableRangeCollection<Account>();
                });
            }

            // Unlike the clearing branches, these assignments run on the calling thread rather
            // than through BeginInvokeOnMainThread; the classification shown comes from the
            // account's ClassificationName.
            if (AccountSelected != null)
            {
                AccountAddress = AccountSelected.Address;
                AccountRegionName = AccountSelected.RegionName;
                PostalCode = AccountSelected.PostalCode;

                ContactName = AccountSelected.ContactName;
                ContactPhone = AccountSelected.ContactPhone;
                ContactObservations = AccountSelected.ContactObservations;
                ContactClassification = AccountSelected.ClassificationName;
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Copies the selected city, null included, into the interview service once Initialize has
        /// run; it rejects nothing and returns a completed task.
        /// </summary>
        private Task ValidateMunicipality()
        {
            if (Interview != null)
            {
                Interview.Municipality = MunicipalitySelected;
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Copies the selected account, null included, into the interview service in the same way.
        /// </summary>
        private Task ValidateAccount()
        {
            if (Interview != null)
            {
                Interview.Account = AccountSelected;
            }

            return Task.FromResult(0);
        }
    }
}
