/*
 * Provides the form page and view model for creating an account. On navigation the view model
 * loads municipalities, classifications and regions from the local database into bindable lists,
 * then fills Latitude and Longitude from the device location. Saving rejects a duplicate name or
 * code, builds an Account from the bound fields, and either posts it to the server and stores the
 * reply or, without internet access, stores it only locally. OnNavigatedAsync must run before a
 * save, since it is what assigns DatabaseService.
 */
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using System;
using System.Collections;
using System.Collections.Generic;
using Syncfusion.SfComboBox.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Repositories;
using Dorviro.Mobile.Storage.Core.Services;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;

namespace Dorviro.Mobile.Logic.Application.Main.Main.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountPage : ContentPage
    {
        public AccountPage()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// View model bound to the account form; every property setter raises OnPropertyChanged with
    /// its own name so bindings refresh, and Required marks Code, Name, Address,
    /// MunicipalitySelected and RegionSelected.
    /// </summary>
    [ScreenKey("NewAccount")]
    public class AccountViewModel : ThemableViewModel
    {
        #region Fields
        private string _code;
        private string _name;
        private string _address;
        private string _postalCode;
        private int? _agencyId;
        private string _contactName;
        private string _contactPhone;
        private string _contactObservations;
        /// <summary>
        /// Lookup lists start as empty collections rather than null, so bindings have something to
        /// show before OnNavigatedAsync loads the real data.
        /// </summary>
        private ObservableCollection<AccountClassification> _classificationToShow = new ObservableCollection<AccountClassification>();
        private int? _classificationId;
        private AccountClassification _classificationSelected;
        private bool _inactive;
        private string _latitude;
        private string _longitude;
        private readonly ILocationService _locationService;
        private readonly IDialogService _dialogService;
        private readonly IHttpService _httpService;
        private readonly IAuthenticationService _authenticationService;
        private Municipality _municipalitySelected;
        private ObservableRangeCollection<Municipality> _municipalitiesToShow = new ObservableRangeCollection<Municipality>();
        private ObservableCollection<Data.Entities.Models.Region> _regionsToShow = new ObservableCollection<Data.Entities.Models.Region>();
        private Data.Entities.Models.Region _regionSelected;
        private string _agencyName;
        /// <summary>
        /// Assigned only in InitializeAccount, so it stays null until OnNavigatedAsync has run;
        /// OnSaveAsync and all three Initialize methods read it.
        /// </summary>
        protected IDatabaseService DatabaseService { get; set; }
        private IEnumerable<Municipality> municipalities;
        private IEnumerable<Data.Entities.Models.Region> regions;
        private IEnumerable<AccountClassification> classification;
        private CancellationTokenSource cts;
        /// <summary>
        /// Resolved from the global resolver when the field initializer runs, before the
        /// constructor body; UserIdentity reads through it.
        /// </summary>
        private readonly Core.Services.IConfigurationService _configurationService = DependencyResolver.Current.Get<Core.Services.IConfigurationService>();
        #endregion

        #region Properties
        [Required(ErrorMessage = "Write a Code")]
        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChanged(nameof(Code));
            }
        }
        [Required(ErrorMessage = "Write a Name")]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        [Required(ErrorMessage = "Write an Address")]
        public string Address
        {
            get => _address;
            set
            {
                _address = value;
                OnPropertyChanged(nameof(Address));
            }
        }
        public string PostalCode
        {
            get => _postalCode;
            set
            {
                _postalCode = value;
                OnPropertyChanged(nameof(PostalCode));
            }
        }
        public int? AgencyId
        {
            get => _agencyId;
            set
            {
                _agencyId = value;
                OnPropertyChanged(nameof(AgencyId));
            }
        }
        public string ContactName
        {
            get => _contactName;
            set
            {
                _contactName = value;
                OnPropertyChanged(nameof(ContactName));
            }
        }
        public string ContactPhone
        {
            get => _contactPhone;
            set
            {
                _contactPhone = value;
                OnPropertyChanged(nameof(ContactPhone));
            }
        }
        public string ContactObservations
        {
            get => _contactObservations;
            set
            {
                _contactObservations = value;
                OnPropertyChanged(nameof(ContactObservations));
            }
        }
        public int? ClassificationId
        {
            get => _classificationId;
            set
            {
                _classificationId = value;
                OnPropertyChanged(nameof(ClassificationId));
            }
        }
        public AccountClassification ClassificationSelected
        {
            get => _classificationSelected;
            set
            {
                // Keeps ClassificationId in step with the chosen item; a null selection sets
                // ClassificationId to null, and that id is what OnSaveAsync copies into the
                // account.
                _classificationSelected = value;
                ClassificationId = value?.Id;
                OnPropertyChanged(nameof(ClassificationSelected));
            }
        }
        public ObservableCollection<AccountClassification> ClassificationToShow
        {
            get => _classificationToShow;
            set
            {
                _classificationToShow = value;
                OnPropertyChanged(nameof(ClassificationToShow));
            }
        }
        public bool Inactive
        {
            get => _inactive;
            set
            {
                _inactive = value;
                OnPropertyChanged(nameof(Inactive));
            }
        }
        public string Latitude
        {
            get => _latitude;
            set
            {
                _latitude = value;
                OnPropertyChanged(nameof(Latitude));
            }
        }
        public string Longitude
        {
            get => _longitude;
            set
            {
                _longitude = value;
                OnPropertyChanged(nameof(Longitude));
            }
        }
        [Required(ErrorMessage = "Write a municipality")]
        public Municipality MunicipalitySelected
        {
            get => _municipalitySelected;
            set
            {
                _municipalitySelected = value;
                OnPropertyChanged(nameof(MunicipalitySelected));
            }
        }
        [Required(ErrorMessage = "Write a region")]
        public Data.Entities.Models.Region RegionSelected
        {
            get => _regionSelected;
            set
            {
                _regionSelected = value;
                OnPropertyChanged(nameof(RegionSelected));
            }
        }
        public ObservableRangeCollection<Municipality> MunicipalitiesToShow
        {
            get => _municipalitiesToShow;
            set
            {
                _municipalitiesToShow = value;
                OnPropertyChanged(nameof(MunicipalitiesToShow));
            }
        }
        public ObservableCollection<Data.Entities.Models.Region> RegionsToShow
        {
            get => _regionsToShow;
            set
            {
                 _regionsToShow = value;
                 OnPropertyChanged(nameof(RegionsToShow));
            }
        }
        public string AgencyName
        {
            get => _agencyName;
            set
            {
                _agencyName = value;
                OnPropertyChanged(nameof(AgencyName));
            }
        }
        /// <summary>
        /// The getter builds a new command on each read, pairing OnSaveAsync with Validate() as its
        /// condition, so the save can run only while Validate returns true.
        /// </summary>
        public ICommand AccountSaveCommand => new AsyncRelayCommand(OnSaveAsync, () => Validate(), this);
        /// <summary>
        /// Always allowed; OnBackAsync itself checks whether there is a page to return to.
        /// </summary>
        public ICommand BackCommand => new AsyncRelayCommand(OnBackAsync, ()=> true, this);
        #endregion
        /// <summary>
        /// Runs the async configuration lookup on a thread-pool task and blocks on Result, so every
        /// read waits for the stored "UserIdentity" entry.
        /// </summary>
        public UserIdentity UserIdentity
        {
            get
            {
                return Task.Run(async () =>
                {
                    return await _configurationService.GetConfiguration<Data.Entities.Models.UserIdentity>("UserIdentity");

                }).Result;
            }
        }

        public AccountViewModel(ILocationService locationService, IDialogService dialogService, IHttpService httpService, IAuthenticationService authenticationService)
        {
            _locationService = locationService;
            _dialogService = dialogService;
            _httpService = httpService;
            _authenticationService = authenticationService;
        }

        #region Methods
        public async Task OnSaveAsync()
        {
            // hideLoading is the callback returned by ShowLoading; every path through the try
            // below calls it before showing a message or navigating, so the indicator does not
            // stay up.
            var hideLoading = await _dialogService.ShowLoading(T["lblSendingData"], () => Task.FromResult(true));
            try
            {
                var accountRepo = DatabaseService.GetRepository<Data.Entities.Models.Account>();
                // Matches on Name or Code, so a clash on either field alone blocks the save: an
                // existing account with Code "A1" rejects a new one with Code "A1" even under a
                // different name.
                var accounts = await accountRepo.GetAllAsync(10000, 0, p => p.Name == Name || p.Code == Code);
                var exists = accounts.Any();

                if (exists)
                {
                    hideLoading();
                    await _dialogService.ShowMessage(T["ACCOUNT_CODE_EXISTS"], T["lblError"]);
                    return;
                }

                // Fields come from the bound properties; a missing municipality or region becomes
                // -1, Number is 0 and Inactive is false. Coordinates are parsed with the invariant
                // culture, matching how OnNavigatedAsync formats them, so "41.5" parses the same
                // under any device culture; text that does not parse throws into the catch below.
                var account = new Data.Entities.Models.Account
                {
                    Address = Address,
                    ClassificationId = ClassificationId,
                    Code = Code,
                    ContactName = ContactName,
                    ContactObservations = ContactObservations,
                    ContactPhone = ContactPhone,
                    Latitude = double.Parse(Latitude, CultureInfo.InvariantCulture),
                    Longitude = double.Parse(Longitude, CultureInfo.InvariantCulture),
                    PostalCode = PostalCode,
                    Number = 0,
                    MunicipalityId = MunicipalitySelected == null ? -1 : MunicipalitySelected.Id,
                    RegionId = RegionSelected == null ? -1 : RegionSelected.Id,
                    Name = Name,
                    Inactive = false
                };

                // Only with full internet access is the server involved; otherwise the locally
                // built account is saved as is.
                if (HasConnection())
                {

                    // The token is refreshed before the POST so the request goes out with current
                    // credentials.
                    await _authenticationService.RefreshTokenAsync();
                    var response = await _httpService.PostAsync<Data.Entities.Models.Account, Data.Entities.Models.Account>("/api/v1/accounts", account);
                    // The account returned by the server, not the local object, is stored, so the
                    // saved row holds whatever the server sent back.
                    await accountRepo.SaveAsync(response);
                }
                else
                {
                    await accountRepo.SaveAsync(account);
                }

                hideLoading();
                // Leaves the form only after a successful save; failures keep the user on the page
                // with the entered values.
                await NavigationService.GoBackAsync();

            }
            catch (Exception e)
            {
                // Any failure from the repository, token refresh, POST or coordinate parsing lands
                // here and shows a generic error, with lblError used for both text and title.
                hideLoading();
                await _dialogService.ShowMessage(T["lblError"], T["lblError"]);
            }
        }

        public async Task OnBackAsync()
        {

            // With an empty back stack the command simply does nothing.
            if (NavigationService.CanGoBack)
            {
                await NavigationService.GoBackAsync();
            }
        }
        public override async Task OnNavigatedAsync(object parameter)
        {
            // Lookup lists load first and outside the try, so a location failure never leaves the
            // pickers empty, while a database failure here is not caught by this method.
            await InitializeAccount();
            try
            {
                // The cached position is tried first; only when none exists is a fresh fix
                // requested with medium accuracy and a 10 second timeout.
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location == null)
                {

                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                    cts = new CancellationTokenSource();
                    location = await Geolocation.GetLocationAsync(request, cts.Token);
                }

                if (location != null)
                {
                    // Invariant formatting always uses a dot, so 41.38 becomes "41.38" rather than
                    // "41,38", which OnSaveAsync can parse back.
                    this.Latitude = location.Latitude.ToString(CultureInfo.InvariantCulture);
                    this.Longitude = location.Longitude.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    // With no position available the coordinates default to "0", which OnSaveAsync
                    // parses to 0.0.
                    this.Latitude = "0";
                    this.Longitude = "0";
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as a denied permission or a disabled location service, also
                // falls back to "0".
                this.Latitude = "0";
                this.Longitude = "0";
            }
        }
        async Task InitializeAccount()
        {
            // Resolved through the Xamarin.Forms DependencyService on each navigation; the three
            // loads then run one after another, each awaiting the previous.
            DatabaseService = DependencyService.Get<IDatabaseService>();
            await InitializeMunicipality();
            await InitializeCassification();
            await InitializeRegions();
        }
        async Task InitializeMunicipality()
        {
            var municipalityRepo = DatabaseService.GetRepository<Municipality>();
            var municipalities = await municipalityRepo.GetAllAsync(10000, 0);
            // Sorted by name for display; regions and classifications, by contrast, keep
            // repository order.
            this.MunicipalitiesToShow = new ObservableRangeCollection<Municipality>(municipalities.OrderBy(o => o.Name));
            // True only when something is selected and no reloaded municipality has the same Name;
            // matching is by Name, not by Id or reference, so a renamed entry drops the selection.
            var municipalityPred = MunicipalitySelected != null && MunicipalitiesToShow.All(a => a.Name != MunicipalitySelected.Name);
            if (MunicipalitySelected != null && municipalityPred)
            {
                MunicipalitySelected = null;
            }
        }
        async Task InitializeRegions()
        {
            var regionRepo = DatabaseService.GetRepository<Data.Entities.Models.Region>();
            var regions = await regionRepo.GetAllAsync(10000, 0);
            // Replacing the whole collection raises a single RegionsToShow change for the binding.
            this.RegionsToShow = new ObservableCollection<Data.Entities.Models.Region>(regions);

            // Same rule as for municipalities: a selected region whose name is absent from the
            // reloaded list is cleared.
            var regionPred = RegionSelected != null && RegionsToShow.All(a => a.Name != RegionSelected.Name);
            if (RegionSelected != null && regionPred)
            {
                RegionSelected = null;
            }
        }
        async Task InitializeCassification()
        {
            var classificationRepo = DatabaseService.GetRepository<AccountClassification>();
            var classifications = await classificationRepo.GetAllAsync(10000, 0);
            this.ClassificationToShow = new ObservableCollection<AccountClassification>(classifications);
            var classificationPred = ClassificationSelected != null && ClassificationToShow.All(a => a.Name != ClassificationSelected.Name);
            if (ClassificationSelected != null && classificationPred)
            {
                // Clearing through the property also resets ClassificationId to null via its
                // setter.
                ClassificationSelected = null;
            }

        }

        bool HasConnection()
        {
            // Only full internet access counts; constrained, local-only or unknown access sends
            // OnSaveAsync down the offline path.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
        #endregion

    }
}
