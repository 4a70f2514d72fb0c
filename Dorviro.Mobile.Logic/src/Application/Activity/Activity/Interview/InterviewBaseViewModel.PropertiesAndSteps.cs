/*
 * Holds every answer, label and on-screen flag of an interview and runs the steps each interview
 * page calls. The constructor borrows translations, theme, navigation and diagnostics from the
 * parent InterviewNavigationViewModel and gets the interview, dialog and file services from the
 * Splat locator. QuestionFields says which page each question is on, and ValidateAsync,
 * OnNavigatedAsync and OnContinueAsync filter it by CurrentPageId. The age and smoker answers feed
 * AllowSurvey, which MustCloseInterview turns into a no-case close. OnFinishAsync writes
 * incentives, the alternative brand and dynamic answers into the current survey before
 * InterviewService closes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Conclusion;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.BrandStory;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.CigarreteAnimation;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Details;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.ImageGallery;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.TobaccoMix;
using Dorviro.Mobile.Logic.Application.Login.OTP;
using Dorviro.Mobile.Logic.Application.Main.Main;
using Dorviro.Mobile.Logic.Application.Shared.Models;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.PageFieldsViews;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Rg.Plugins.Popup.Services;
using Splat;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview
{
    /// <summary>
    /// The state behind every interview page: the answers, which the change handlers copy into
    /// the current survey, the question labels, and the page steps (validate, continue, finish,
    /// no case, cancel).
    /// </summary>
    public partial class InterviewBaseViewModel : ThemableViewModel, IDisposable
    {
        #region Fields

        /// <summary>
        /// Services used by the page steps. The interview service holds the current survey that the
        /// steps write into, close and replace.
        /// </summary>
        private readonly InterviewNavigationViewModel _interviewNavigationViewModel;
        private readonly InterviewService _interviewService;
        private readonly IDialogService _dialogService;
        private readonly IDiagnosticService _diagnosticService;
        private readonly IFileSystem _fileSystem;
        private IDatabaseService _databaseService;
        private GeneralSettings _configuration;
        private IEnumerable<QuestionTypes> _questionTypes;
        private bool _initialized;
        private CriteriaModel criteriaModel;
        private CancellationTokenSource cts;

        /// <summary>
        /// Answer state. Segment indexes start at -1, meaning no segment chosen, which IsAnswered
        /// reads as unanswered; ClearUi puts the same starting values back for the next consumer.
        /// </summary>
        private int _ageGroup = Core.Enumerations.Reporting.AgeGroup.Invalid;
        private bool _ageVerificationSelected;
        private int _genderSegmentSelected = -1;
        private int _smokerSegmentSelected = -1;
        private int _valueYesNo = -1;
        private int _productPucharsedSegment = -1;
        private bool _productPurchased;
        private int _productQuantity;
        private int _productQuantity2;
        private int _productQuantity3;
        private Brand _brandSelected;
        private Brand _brand2Selected;
        private Brand _brand3Selected;
        private Brand _alternativeBrandSelected;
        private SubBrand _subBrandSelected;
        private Data.Entities.Models.Product _productSelected;
        private Data.Entities.Models.Product _product2Selected;
        private Data.Entities.Models.Product _product3Selected;
        private Data.Entities.Models.Product _proposedProductSelected;
        private Data.Entities.Models.Product _proposedProductSelected2;
        private Data.Entities.Models.Product _proposedProductSelected3;
        private Data.Entities.Models.Product _initialProposedProduct;
        private Data.Entities.Models.Product _productToShow;
        private Data.Entities.Models.Product _configurableField12ProductSelected;
        private SelectEntry _valuePickList;
        private string _configurableField6Value;
        private string _configurableField7Value;
        private string _configurableField8Value;
        private string _configurableField9Value;
        private string _configurableField10Value;
        private string _configurableField11Value;
        private string _configurableField12Value;
        private string _countryCodeSelected;
        private string _comments;
        private string _signatureAtStart;
        private string _signatureAtEnd;
        private int _taste;
        private int _price;
        private int _appeareance;
        private int _boxSize;
        private string _globalFirstName;
        private string _globalLastName;
        private string _globalEmail;
        private string _globalPhoneNumber;
        private string _globalPhoneCode;
        private bool _globalConsent;
        private string _globalAddressFirstLine;
        private string _globalAddressCity;
        private string _globalAddressZipCode;
        private string _globalAddressCountry;

        /// <summary>
        /// Choice lists bound to the pickers; InitializeProduct replaces a product list as a whole
        /// instead of editing the existing collection.
        /// </summary>
        private ObservableCollection<Brand> _brandsToShow;
        private ObservableCollection<Data.Entities.Models.Product> _productsToShow;
        private ObservableCollection<Data.Entities.Models.Product> _productsToShow2;
        private ObservableCollection<Data.Entities.Models.Product> _productsToShow3;
        private ObservableCollection<Data.Entities.Models.Product> _proposedProductsToShow;
        private ObservableCollection<SelectEntry> _valuesPickList;
        private ObservableCollection<string> _dropdownNumericIncetives;
        private ObservableCollection<IncentiveModel> _incentiveData;
        private List<string> _countryCodes;
        private List<string> _countryCodesSurveyPhone;
        private List<string> _countryList;

        /// <summary>
        /// Screen flags. _isNotUnderAge and _allowSurvey start true, so the profile pickers are
        /// open and no no-case close is due until the age and smoker gates are first computed;
        /// numeric incentive input is on until the settings say otherwise.
        /// </summary>
        private bool _isVisibleAgeVerification;
        private bool _isNotUnderAge = true;
        private bool _allowSurvey = true;
        private bool _showConsentLetterQ;
        private string _consentLetterQuestion;
        private bool _showAlternativeBrand;
        private bool _hasBrand;
        private bool _showIncentive;
        private bool _useNumericIncetives = true;
        private bool _useDropdownNumericIncetives;
        private bool _isPhoneConfigurableField9;
        private bool _isPhoneConfigurableField10;
        private bool _isPhoneConfigurableField11;
        private int _minPhoneLengthConfigurableField9;
        private int _minPhoneLengthConfigurableField10;
        private int _minPhoneLengthConfigurableField11;
        private int _maxPhoneLengthConfigurableField9;
        private int _maxPhoneLengthConfigurableField10;
        private int _maxPhoneLengthConfigurableField11;
        private int _minPhoneLengthSurveyPhoneNumber;
        private int _maxPhoneLengthSurveyPhoneNumber;
        private bool _isMandatoryConfigurableF9;
        private bool _isMandatoryConfigurableF10;
        private bool _isMandatoryConfigurableF11;
        private bool _isMandatoryConfigurableF12;
        private bool _isMandatoryGlobalPhoneNumber;
        private string _firstRange;
        private string _secondRange;
        private string _thirdRange;
        private string _fourthRange;
        private string _fifthRange;
        private string _brand;
        private string _currentProduct;
        private string _keyVisual;
        private bool _hasSliderCriteria;
        private string _textAbove;
        private string _textMiddle;
        private string _textDown;
        private Color _activeTextColor;
        private Color _enableTextColor;

        /// <summary>
        /// Question labels, and the labels of the survey's contact fields, bound by the field
        /// views.
        /// </summary>
        private string _questionTextAgeVerification;
        private string _questionTextAlternativeBrand;
        private string _questionTextBrandCurrentProduct;
        private string _questionTextBrandCurrentProduct2;
        private string _questionTextBrandCurrentProduct3;
        private string _questionTextComments;
        private string _questionTextConfigurableF2;
        private string _questionTextConfigurableF6;
        private string _questionTextConfigurableF7;
        private string _questionTextConfigurableF8;
        private string _questionTextConfigurableF9;
        private string _questionTextConfigurableF10;
        private string _questionTextConfigurableF11;
        private string _questionTextConfigurableF12;
        private string _questionTextConsent;
        private string _questionTextCriteriaSliders;
        private string _questionTextGender;
        private string _questionTextIncentives;
        private string _questionTextSignatureAtStart;
        private string _questionTextSignatureAtEnd;
        private string _questionTextSmoker;
        private string _questionTextSolvatiaProduct;
        private string _questionTextSurveyResume;
        private string _questionTextUnderAgeVerification;
        private string _questionTextProduct;
        private string _questionTextProposedProduct;
        private string _questionValueFirstName;
        private string _questionValueLastName;
        private string _questionValueSurveyEmail;
        private string _questionValuePhoneNumber;
        private string _questionValueConsent;
        private string _questionValueAddressFirstLine;
        private string _questionValueAddressCity;
        private string _questionValueAddressZipCode;
        private string _questionValueAddressCountry;

        #endregion

        #region Constructor

        /// <summary>
        /// Built with new by the navigation view model, so the page builder never injects this
        /// instance: the translations, theme and navigation come from the parent.
        /// </summary>
        public InterviewBaseViewModel(InterviewNavigationViewModel interviewNavigationViewModel)
        {
            // The parent's translations, theme, navigation and diagnostics are shared instead of
            // resolved again, so this view model shows and navigates within the same interview as
            // its parent.
            _interviewNavigationViewModel = interviewNavigationViewModel;
            T = interviewNavigationViewModel.T;
            Theme = interviewNavigationViewModel.Theme;
            NavigationService = interviewNavigationViewModel.NavigationService;
            DiagnosticService = interviewNavigationViewModel.DiagnosticService;
            DependencyService = interviewNavigationViewModel.DependencyService;

            _diagnosticService = DiagnosticService;
            // The remaining services come from the Splat locator, not from constructor parameters.
            _interviewService = Locator.Current.GetService<InterviewService>();
            _dialogService = Locator.Current.GetService<IDialogService>();
            _fileSystem = Locator.Current.GetService<IFileSystem>();

            // Continue's can-execute check is !IsBusy, so the command reports itself disabled
            // while this view model is busy.
            ContinueCommand = new AsyncRelayCommand(OnContinueAsync, () => !IsBusy, this);
            // The parameter is unboxed with (int), so the binding must pass a boxed int page id; a
            // null parameter throws NullReferenceException and a string throws
            // InvalidCastException.
            CancelInterviewCommand = new AsyncRelayCommand(pageId => OnCancelInterviewAsync((int)pageId));
            ConsentLetterCommand = new AsyncRelayCommand(OnConsentLetter);

            // EnableDisableControlsByAgeGroup is registered under the AgeVerificationSelected
            // name; that method recomputes IsNotUnderAge and then AllowSurvey, the flag
            // MustCloseInterview reads.
            RegisterChange(nameof(AgeVerificationSelected), EnableDisableControlsByAgeGroup);
        }

        #endregion

        #region Questions

        /// <summary>
        /// Maps each question shown in the interview to the id of the page it sits on. Several
        /// questions can share one page id; the page steps select a page's questions by that id,
        /// and PageHolds finds pages by question name.
        /// </summary>
        public Dictionary<PageQuestion, int> QuestionFields { get; } = new Dictionary<PageQuestion, int>();

        /// <summary>
        /// Dynamic questions grouped by page id. IsAnswered looks only in the current page's list,
        /// while OnFinishAsync turns every non-empty answer across all pages into a QuestionAnswer.
        /// </summary>
        public Dictionary<int, List<DQViewModel>> DQQuestions { get; } = new Dictionary<int, List<DQViewModel>>();

        /// <summary>
        /// Labels set from the question settings; every setter goes through Set, which raises
        /// PropertyChanged, so the field views refresh their text.
        /// </summary>
        public string QuestionTextAgeVerification { get => _questionTextAgeVerification; set => Set(ref _questionTextAgeVerification, value); }
        public string QuestionTextAlternativeBrand { get => _questionTextAlternativeBrand; set => Set(ref _questionTextAlternativeBrand, value); }
        public string QuestionTextBrandCurrentProduct { get => _questionTextBrandCurrentProduct; set => Set(ref _questionTextBrandCurrentProduct, value); }
        public string QuestionTextBrandCurrentProduct2 { get => _questionTextBrandCurrentProduct2; set => Set(ref _questionTextBrandCurrentProduct2, value); }
        public string QuestionTextBrandCurrentProduct3 { get => _questionTextBrandCurrentProduct3; set => Set(ref _questionTextBrandCurrentProduct3, value); }
        public string QuestionTextComments { get => _questionTextComments; set => Set(ref _questionTextComments, value); }
        public string QuestionTextConfigurableF2 { get => _questionTextConfigurableF2; set => Set(ref _questionTextConfigurableF2, value); }
        public string QuestionTextConfigurableF6 { get => _questionTextConfigurableF6; set => Set(ref _questionTextConfigurableF6, value); }
        public string QuestionTextConfigurableF7 { get => _questionTextConfigurableF7; set => Set(ref _questionTextConfigurableF7, value); }
        public string QuestionTextConfigurableF8 { get => _questionTextConfigurableF8; set => Set(ref _questionTextConfigurableF8, value); }
        public string QuestionTextConfigurableF9 { get => _questionTextConfigurableF9; set => Set(ref _questionTextConfigurableF9, value); }
        public string QuestionTextConfigurableF10 { get => _questionTextConfigurableF10; set => Set(ref _questionTextConfigurableF10, value); }
        public string QuestionTextConfigurableF11 { get => _questionTextConfigurableF11; set => Set(ref _questionTextConfigurableF11, value); }
        public string QuestionTextConfigurableF12 { get => _questionTextConfigurableF12; set => Set(ref _questionTextConfigurableF12, value); }
        public string QuestionTextConsent { get => _questionTextConsent; set => Set(ref _questionTextConsent, value); }
        public string QuestionTextCriteriaSliders { get => _questionTextCriteriaSliders; set => Set(ref _questionTextCriteriaSliders, value); }
        public string QuestionTextGender { get => _questionTextGender; set => Set(ref _questionTextGender, value); }
        public string QuestionTextIncentives { get => _questionTextIncentives; set => Set(ref _questionTextIncentives, value); }
        public string QuestionTextSignatureAtStart { get => _questionTextSignatureAtStart; set => Set(ref _questionTextSignatureAtStart, value); }
        public string QuestionTextSignatureAtEnd { get => _questionTextSignatureAtEnd; set => Set(ref _questionTextSignatureAtEnd, value); }
        public string QuestionTextSmoker { get => _questionTextSmoker; set => Set(ref _questionTextSmoker, value); }
        public string QuestionTextSolvatiaProduct { get => _questionTextSolvatiaProduct; set => Set(ref _questionTextSolvatiaProduct, value); }
        public string QuestionTextSurveyResume { get => _questionTextSurveyResume; set => Set(ref _questionTextSurveyResume, value); }
        public string QuestionTextUnderAgeVerification { get => _questionTextUnderAgeVerification; set => Set(ref _questionTextUnderAgeVerification, value); }
        public string QuestionTextProduct { get => _questionTextProduct; set => Set(ref _questionTextProduct, value); }
        public string QuestionTextProposedProduct { get => _questionTextProposedProduct; set => Set(ref _questionTextProposedProduct, value); }

        /// <summary>
        /// Labels of the survey's contact fields: name, email, phone, consent and address.
        /// </summary>
        public string QuestionValueFirstName { get => _questionValueFirstName; set => Set(ref _questionValueFirstName, value); }
        public string QuestionValueLastName { get => _questionValueLastName; set => Set(ref _questionValueLastName, value); }
        public string QuestionValueSurveyEmail { get => _questionValueSurveyEmail; set => Set(ref _questionValueSurveyEmail, value); }
        public string QuestionValuePhoneNumber { get => _questionValuePhoneNumber; set => Set(ref _questionValuePhoneNumber, value); }
        public string QuestionValueConsent { get => _questionValueConsent; set => Set(ref _questionValueConsent, value); }
        public string QuestionValueAddressFirstLine { get => _questionValueAddressFirstLine; set => Set(ref _questionValueAddressFirstLine, value); }
        public string QuestionValueAddressCity { get => _questionValueAddressCity; set => Set(ref _questionValueAddressCity, value); }
        public string QuestionValueAddressZipCode { get => _questionValueAddressZipCode; set => Set(ref _questionValueAddressZipCode, value); }
        public string QuestionValueAddressCountry { get => _questionValueAddressCountry; set => Set(ref _questionValueAddressCountry, value); }

        /// <summary>
        /// Plain auto-properties that raise no PropertyChanged, so a value set after a view has
        /// bound to it is not announced to that view.
        /// </summary>
        public bool IsMandatoryAgeVerification { get; set; }
        public bool IsMandatoryAlternativeBrand { get; set; }
        public bool IsMandatoryBrandCurrentProduct { get; set; }
        public bool IsMandatoryBrandCurrentProduct2 { get; set; }
        public bool IsMandatoryBrandCurrentProduct3 { get; set; }
        public bool IsMandatoryComments { get; set; }
        public bool IsMandatoryConsent { get; set; }
        public bool IsMandatoryCriteriaSliders { get; set; }
        public bool IsMandatoryGender { get; set; }
        public bool IsMandatoryIncentives { get; set; }
        public bool IsMandatorySolvatiaProduct { get; set; }
        public bool IsMandatoryProduct { get; set; }
        public bool IsMandatoryProposedProduct { get; set; }
        public bool IsMandatorySignatureAtEnd { get; set; }
        public bool IsMandatorySmoker { get; set; }
        public bool IsMandatorySurveyResume { get; set; }
        /// <summary>
        /// These raise PropertyChanged because InitializeConfigurationFields sets them from the
        /// ConfigurableFields row; IsMandatory ORs each one with the question's own isMandatory
        /// flag.
        /// </summary>
        public bool IsMandatoryConfigurableF9 { get => _isMandatoryConfigurableF9; set => Set(ref _isMandatoryConfigurableF9, value); }
        public bool IsMandatoryConfigurableF10 { get => _isMandatoryConfigurableF10; set => Set(ref _isMandatoryConfigurableF10, value); }
        public bool IsMandatoryConfigurableF11 { get => _isMandatoryConfigurableF11; set => Set(ref _isMandatoryConfigurableF11, value); }
        public bool IsMandatoryConfigurableF12 { get => _isMandatoryConfigurableF12; set => Set(ref _isMandatoryConfigurableF12, value); }

        /// <summary>
        /// Contact field flags; of these, only the phone number flag announces its changes.
        /// </summary>
        public bool IsMandatoryGlobalFirstName { get; set; }
        public bool IsMandatoryGlobalLastName { get; set; }
        public bool IsMandatoryGlobalEmail { get; set; }
        public bool IsMandatoryGlobalPhoneNumber { get => _isMandatoryGlobalPhoneNumber; set => Set(ref _isMandatoryGlobalPhoneNumber, value); }
        public bool IsMandatoryGlobalConsent { get; set; }
        public bool IsMandatoryGlobalAddressFirstLine { get; set; }
        public bool IsMandatoryGlobalAddressCity { get; set; }
        public bool IsMandatoryGlobalAddressZipCode { get; set; }
        public bool IsMandatoryGlobalAddressCountry { get; set; }

        #endregion

        #region Answers

        /// <summary>
        /// The selected age segment; -1 (AgeGroup.Invalid) while none is selected.
        /// </summary>
        public int AgeGroup { get => _ageGroup; set => Set(ref _ageGroup, value); }
        /// <summary>
        /// Adult switch of the age check; a change reaches EnableDisableControlsByAgeGroup through
        /// the constructor's RegisterChange call.
        /// </summary>
        public bool AgeVerificationSelected { get => _ageVerificationSelected; set => Set(ref _ageVerificationSelected, value); }
        public int GenderSegmentSelected { get => _genderSegmentSelected; set => Set(ref _genderSegmentSelected, value); }
        public int SmokerSegmentSelected { get => _smokerSegmentSelected; set => Set(ref _smokerSegmentSelected, value); }
        /// <summary>
        /// Answer of the under-age yes/no question; -1 until one is chosen.
        /// </summary>
        public int ValueYesNo { get => _valueYesNo; set => Set(ref _valueYesNo, value); }
        public int ProductPucharsedSegment { get => _productPucharsedSegment; set => Set(ref _productPucharsedSegment, value); }
        public bool ProductPurchased { get => _productPurchased; set => Set(ref _productPurchased, value); }
        /// <summary>
        /// Quantities of the first, second and third current product.
        /// </summary>
        public int ProductQuantity { get => _productQuantity; set => Set(ref _productQuantity, value); }
        public int ProductQuantity2 { get => _productQuantity2; set => Set(ref _productQuantity2, value); }
        public int ProductQuantity3 { get => _productQuantity3; set => Set(ref _productQuantity3, value); }
        public Brand BrandSelected { get => _brandSelected; set => Set(ref _brandSelected, value); }
        public Brand Brand2Selected { get => _brand2Selected; set => Set(ref _brand2Selected, value); }
        public Brand Brand3Selected { get => _brand3Selected; set => Set(ref _brand3Selected, value); }
        public Brand AlternativeBrandSelected { get => _alternativeBrandSelected; set => Set(ref _alternativeBrandSelected, value); }
        public SubBrand SubBrandSelected { get => _subBrandSelected; set => Set(ref _subBrandSelected, value); }
        /// <summary>
        /// Each current-product setter also announces its matching ShowCurrentBrand flag, because
        /// those flags are computed from the selection and have no setter to raise their own
        /// notice.
        /// </summary>
        public Data.Entities.Models.Product ProductSelected { get => _productSelected; set { Set(ref _productSelected, value); OnPropertyChanged(nameof(ShowCurrentBrand)); } }
        public Data.Entities.Models.Product Product2Selected { get => _product2Selected; set { Set(ref _product2Selected, value); OnPropertyChanged(nameof(ShowCurrent2Brand)); } }
        public Data.Entities.Models.Product Product3Selected { get => _product3Selected; set { Set(ref _product3Selected, value); OnPropertyChanged(nameof(ShowCurrent3Brand)); } }
        /// <summary>
        /// Three proposed products; ClearUi resets the second and third but not the first.
        /// </summary>
        public Data.Entities.Models.Product ProposedProductSelected { get => _proposedProductSelected; set => Set(ref _proposedProductSelected, value); }
        public Data.Entities.Models.Product ProposedProductSelected2 { get => _proposedProductSelected2; set => Set(ref _proposedProductSelected2, value); }
        public Data.Entities.Models.Product ProposedProductSelected3 { get => _proposedProductSelected3; set => Set(ref _proposedProductSelected3, value); }
        public Data.Entities.Models.Product InitialProposedProduct { get => _initialProposedProduct; set => Set(ref _initialProposedProduct, value); }
        /// <summary>
        /// The proposed product shown on the product page; InterviewService_PropertyChanged copies
        /// InterviewService.ProposedProduct into it.
        /// </summary>
        public Data.Entities.Models.Product ProductToShow { get => _productToShow; set => Set(ref _productToShow, value); }
        public Data.Entities.Models.Product ConfigurableField12ProductSelected { get => _configurableField12ProductSelected; set => Set(ref _configurableField12ProductSelected, value); }
        /// <summary>
        /// Chosen entry of configurable field 2, one of the ValuesPickList entries.
        /// </summary>
        public SelectEntry ValuePickList { get => _valuePickList; set => Set(ref _valuePickList, value); }
        public string ConfigurableField6Value { get => _configurableField6Value; set => Set(ref _configurableField6Value, value); }
        public string ConfigurableField7Value { get => _configurableField7Value; set => Set(ref _configurableField7Value, value); }
        public string ConfigurableField8Value { get => _configurableField8Value; set => Set(ref _configurableField8Value, value); }
        /// <summary>
        /// Fields 9 to 11 can be phone numbers, as set by IsPhoneConfigurableField9 to 11; the
        /// answers stay strings, so a leading zero survives.
        /// </summary>
        public string ConfigurableField9Value { get => _configurableField9Value; set => Set(ref _configurableField9Value, value); }
        public string ConfigurableField10Value { get => _configurableField10Value; set => Set(ref _configurableField10Value, value); }
        public string ConfigurableField11Value { get => _configurableField11Value; set => Set(ref _configurableField11Value, value); }
        public string ConfigurableField12Value { get => _configurableField12Value; set => Set(ref _configurableField12Value, value); }
        public string CountryCodeSelected { get => _countryCodeSelected; set => Set(ref _countryCodeSelected, value); }
        public string Comments { get => _comments; set => Set(ref _comments, value); }
        /// <summary>
        /// IsAnswered counts a signature as given whenever it is not null, so even an empty string
        /// counts as signed.
        /// </summary>
        public string SignatureAtStart { get => _signatureAtStart; set => Set(ref _signatureAtStart, value); }
        public string SignatureAtEnd { get => _signatureAtEnd; set => Set(ref _signatureAtEnd, value); }
        /// <summary>
        /// Criteria slider ratings; 0 is both the starting value and what ClearUi restores.
        /// </summary>
        public int Taste { get => _taste; set => Set(ref _taste, value); }
        public int Price { get => _price; set => Set(ref _price, value); }
        public int Appeareance { get => _appeareance; set => Set(ref _appeareance, value); }
        public int BoxSize { get => _boxSize; set => Set(ref _boxSize, value); }
        /// <summary>
        /// Contact answers of the survey; IsAnswered counts a text as answered when it is neither
        /// null nor empty, and the consent only when true.
        /// </summary>
        public string GlobalFirstName { get => _globalFirstName; set => Set(ref _globalFirstName, value); }
        public string GlobalLastName { get => _globalLastName; set => Set(ref _globalLastName, value); }
        public string GlobalEmail { get => _globalEmail; set => Set(ref _globalEmail, value); }
        public string GlobalPhoneNumber { get => _globalPhoneNumber; set => Set(ref _globalPhoneNumber, value); }
        public string GlobalPhoneCode { get => _globalPhoneCode; set => Set(ref _globalPhoneCode, value); }
        public bool GlobalConsent { get => _globalConsent; set => Set(ref _globalConsent, value); }
        public string GlobalAddressFirstLine { get => _globalAddressFirstLine; set => Set(ref _globalAddressFirstLine, value); }
        public string GlobalAddressCity { get => _globalAddressCity; set => Set(ref _globalAddressCity, value); }
        public string GlobalAddressZipCode { get => _globalAddressZipCode; set => Set(ref _globalAddressZipCode, value); }
        public string GlobalAddressCountry { get => _globalAddressCountry; set => Set(ref _globalAddressCountry, value); }

        /// <summary>
        /// Signatures are read from the pads when the page is validated and written here, so the
        /// signature views can clear their pads once the survey is saved.
        /// </summary>
        public Action<bool> SurveySaved { get; set; }

        #endregion

        #region Lists

        public ObservableCollection<Brand> BrandsToShow { get => _brandsToShow; set => Set(ref _brandsToShow, value); }
        public ObservableCollection<Data.Entities.Models.Product> ProductsToShow { get => _productsToShow; set => Set(ref _productsToShow, value); }
        public ObservableCollection<Data.Entities.Models.Product> ProductsToShow2 { get => _productsToShow2; set => Set(ref _productsToShow2, value); }
        public ObservableCollection<Data.Entities.Models.Product> ProductsToShow3 { get => _productsToShow3; set => Set(ref _productsToShow3, value); }
        public ObservableCollection<Data.Entities.Models.Product> ProposedProductsToShow { get => _proposedProductsToShow; set => Set(ref _proposedProductsToShow, value); }
        /// <summary>
        /// Choices of configurable field 2, built in InitializeConfigurationFields from the
        /// settings' ValuesPickList text.
        /// </summary>
        public ObservableCollection<SelectEntry> ValuesPickList { get => _valuesPickList; set => Set(ref _valuesPickList, value); }
        public ObservableCollection<string> DropdownNumericIncetives { get => _dropdownNumericIncetives; set => Set(ref _dropdownNumericIncetives, value); }
        /// <summary>
        /// Incentive rows, copied in order into the survey's five slots by EvaluateIncentives; null
        /// means no rows.
        /// </summary>
        public ObservableCollection<IncentiveModel> IncentiveData { get => _incentiveData; set => Set(ref _incentiveData, value); }
        public List<string> CountryCodes { get => _countryCodes; set => Set(ref _countryCodes, value); }
        public List<string> CountryCodesSurveyPhone { get => _countryCodesSurveyPhone; set => Set(ref _countryCodesSurveyPhone, value); }
        public List<string> CountryList { get => _countryList; set => Set(ref _countryList, value); }

        #endregion

        #region Screen state

        /// <summary>
        /// Whether the age check is on screen; while it is false the consumer counts as adult
        /// whatever the switch says.
        /// </summary>
        public bool IsVisibleAgeVerification { get => _isVisibleAgeVerification; set => Set(ref _isVisibleAgeVerification, value); }

        /// <summary>
        /// False while the age check is shown and the consumer is not confirmed as adult.
        /// </summary>
        public bool IsNotUnderAge { get => _isNotUnderAge; set => Set(ref _isNotUnderAge, value); }

        /// <summary>
        /// False for an under-age consumer or a non-smoker: the profile pickers lock and the next
        /// step closes the interview as a no case.
        /// </summary>
        public bool AllowSurvey { get => _allowSurvey; set => Set(ref _allowSurvey, value); }

        public bool ShowConsentLetterQ { get => _showConsentLetterQ; set => Set(ref _showConsentLetterQ, value); }
        public string ConsentLetterQuestion { get => _consentLetterQuestion; set => Set(ref _consentLetterQuestion, value); }
        public bool ShowAlternativeBrand { get => _showAlternativeBrand; set => Set(ref _showAlternativeBrand, value); }
        public bool HasBrand { get => _hasBrand; set => Set(ref _hasBrand, value); }
        /// <summary>
        /// Computed from the three product selections; the product setters raise these change
        /// notices.
        /// </summary>
        public bool ShowCurrentBrand => ProductSelected != null;
        public bool ShowCurrent2Brand => Product2Selected != null;
        public bool ShowCurrent3Brand => Product3Selected != null;
        public bool ShowIncentive { get => _showIncentive; set => Set(ref _showIncentive, value); }
        public bool UseNumericIncetives { get => _useNumericIncetives; set => Set(ref _useNumericIncetives, value); }
        public bool UseDropdownNumericIncetives { get => _useDropdownNumericIncetives; set => Set(ref _useDropdownNumericIncetives, value); }
        /// <summary>
        /// Phone settings of configurable fields 9 to 11, copied as they stand from the
        /// ConfigurableFields row.
        /// </summary>
        public bool IsPhoneConfigurableField9 { get => _isPhoneConfigurableField9; set => Set(ref _isPhoneConfigurableField9, value); }
        public bool IsPhoneConfigurableField10 { get => _isPhoneConfigurableField10; set => Set(ref _isPhoneConfigurableField10, value); }
        public bool IsPhoneConfigurableField11 { get => _isPhoneConfigurableField11; set => Set(ref _isPhoneConfigurableField11, value); }
        public int MinPhoneLengthConfigurableField9 { get => _minPhoneLengthConfigurableField9; set => Set(ref _minPhoneLengthConfigurableField9, value); }
        public int MinPhoneLengthConfigurableField10 { get => _minPhoneLengthConfigurableField10; set => Set(ref _minPhoneLengthConfigurableField10, value); }
        public int MinPhoneLengthConfigurableField11 { get => _minPhoneLengthConfigurableField11; set => Set(ref _minPhoneLengthConfigurableField11, value); }
        public int MaxPhoneLengthConfigurableField9 { get => _maxPhoneLengthConfigurableField9; set => Set(ref _maxPhoneLengthConfigurableField9, value); }
        public int MaxPhoneLengthConfigurableField10 { get => _maxPhoneLengthConfigurableField10; set => Set(ref _maxPhoneLengthConfigurableField10, value); }
        public int MaxPhoneLengthConfigurableField11 { get => _maxPhoneLengthConfigurableField11; set => Set(ref _maxPhoneLengthConfigurableField11, value); }
        public int MinPhoneLengthSurveyPhoneNumber { get => _minPhoneLengthSurveyPhoneNumber; set => Set(ref _minPhoneLengthSurveyPhoneNumber, value); }
        public int MaxPhoneLengthSurveyPhoneNumber { get => _maxPhoneLengthSurveyPhoneNumber; set => Set(ref _maxPhoneLengthSurveyPhoneNumber, value); }
        /// <summary>
        /// Five range labels copied from the ConfigurableFields row.
        /// </summary>
        public string FirstRange { get => _firstRange; set => Set(ref _firstRange, value); }
        public string SecondRange { get => _secondRange; set => Set(ref _secondRange, value); }
        public string ThirdRange { get => _thirdRange; set => Set(ref _thirdRange, value); }
        public string FourthRange { get => _fourthRange; set => Set(ref _fourthRange, value); }
        public string FifthRange { get => _fifthRange; set => Set(ref _fifthRange, value); }

        /// <summary>
        /// Sub-brand and name of the current product, shown on the conclusion page.
        /// </summary>
        public string Brand { get => _brand; set => Set(ref _brand, value); }
        public string CurrentProduct { get => _currentProduct; set => Set(ref _currentProduct, value); }

        public string KeyVisual { get => _keyVisual; set => Set(ref _keyVisual, value); }
        public bool HasSliderCriteria { get => _hasSliderCriteria; set => Set(ref _hasSliderCriteria, value); }
        public string TextAbove { get => _textAbove; set => Set(ref _textAbove, value); }
        public string TextMiddle { get => _textMiddle; set => Set(ref _textMiddle, value); }
        public string TextDown { get => _textDown; set => Set(ref _textDown, value); }
        public Color ActiveTextColor { get => _activeTextColor; set => Set(ref _activeTextColor, value); }
        public Color EnableTextColor { get => _enableTextColor; set => Set(ref _enableTextColor, value); }

        #endregion

        #region Product page

        /// <summary>
        /// View models of the product page's tabs.
        /// </summary>
        public ProductDetailViewModel ProductDetailVM { get; set; }
        public ProductCigaretteAnimationViewModel ProductCigaretteAnimationVM { get; set; }
        public ProductImageGalleryViewModel ProductImageGalleryVM { get; set; }
        public ProductBrandStoryViewModel ProductBrandStoryVM { get; set; }
        public ProductTobaccoMixViewModel ProductTobaccoMixVM { get; set; }

        public bool? TobaccoMixTabIsEnabled { get; set; }
        public bool? CigaretteTabIsEnabled { get; set; }
        public bool? ImageGalleryTabIsEnabled { get; set; }
        public bool? BrandStoryTabIsEnabled { get; set; }

        /// <summary>
        /// Set by the product view, which rebuilds its tabs when this runs.
        /// </summary>
        public Action OnMenuItemEnabledChanged { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Runs OnContinueAsync; its can-execute check is set in the constructor.
        /// </summary>
        public ICommand ContinueCommand { get; }

        /// <summary>
        /// Takes the id of the page the interview is cancelled on.
        /// </summary>
        public ICommand CancelInterviewCommand { get; }

        public ICommand ConsentLetterCommand { get; }

        #endregion

        #region Page steps

        /// <summary>
        /// Reads the signature pads of the current page, then, unless the interview is closing as
        /// a no case, checks every mandatory question of the page and runs ValidateQuestions on
        /// each. The first failure shows its message and stops.
        /// </summary>
        public override async Task<bool> ValidateAsync()
        {
            // Signature pads are read first so SignatureAtStart and SignatureAtEnd hold this
            // page's signatures before IsAnswered checks them; this also runs on a no-case close.
            foreach (var view in PageViews<SignatureAtStartFieldView>())
                await view.ValidateSignatureField();
            foreach (var view in PageViews<SignatureAtEndFieldView>())
                await view.ValidateSignatureField();

            // A no-case close skips every question check, so an under-age consumer or a non-smoker
            // is not held on the page by unanswered mandatory questions.
            if (MustCloseInterview)
                return true;

            // The current page's questions in QuestionOrder. Example: questions with orders 3 and
            // 1 on this page are checked 1 first, then 3.
            var questions = QuestionFields.Where(q => q.Value == CurrentPageId).Select(q => q.Key).OrderBy(q => q.QuestionOrder);
            foreach (var question in questions)
            {
                // For each question the mandatory check runs before its ValidateQuestions, so a
                // failure on the first question is reported before the second is looked at.
                if (IsMandatory(question) && !IsAnswered(question))
                {
                    // The question's own mandatory message is preferred; when that is null or
                    // empty the question text is shown instead.
                    await _dialogService.ShowMessage(string.IsNullOrEmpty(question.QuestionMandatoryMsgs) ? question.QuestionText : question.QuestionMandatoryMsgs);
                    // Validation stops at the first failure, so only one message appears per
                    // attempt.
                    return false;
                }

                // Further checks for this question name; a false result stops validation at once
                // with no further message from here.
                if (!await ValidateQuestions(question.QuestionName))
                    return false;
            }

            // Reached only when every question of the page passed, or when the page has none.
            return true;
        }

        /// <summary>
        /// ValidateAsync reads this to skip the question checks when the survey is not allowed.
        /// </summary>
        public override bool MustCloseInterview => !AllowSurvey;

        /// <summary>
        /// Page work that needs the page to be shown: the product tabs and the conclusion lists.
        /// </summary>
        public override async Task OnNavigatedAsync(object parameter)
        {
            // Pages are recognised by the field views they hold, not by id: a page with
            // ProductFieldView gets the product tabs, one with SolvatiaProductFieldView the
            // conclusion lists, and a page with both gets both in that order.
            if (PageHolds(CurrentPageId, "ProductFieldView"))
                await OnNavigatedProductPageAsync();

            if (PageHolds(CurrentPageId, "SolvatiaProductFieldView"))
                await InitilizeConclusionFiledsAsync();
        }

        /// <summary>
        /// Logs the step and, while a product page is still ahead, proposes the product from the
        /// answers so far, so the key visual is known before the next page is chosen.
        /// </summary>
        public override async Task OnContinueAsync()
        {
            // Each continue is logged as Page followed by the page id, for example Page2.
            _interviewService.LogSurveyAction($"Page{CurrentPageId}");

            // Only pages with a higher id than the current one count as ahead. Example: on page 2
            // with ProductFieldView on page 4 the product is proposed; on page 4 itself it is not.
            if (QuestionFields.Any(q => q.Value > CurrentPageId && (q.Key.QuestionName == "ProposedProductFieldView" || q.Key.QuestionName == "ProductFieldView")))
                await UpdateProposedProductAsync();
        }

        /// <summary>
        /// Stores the incentives, the alternative brand and the answered page questions, then
        /// closes (saves and uploads) the survey.
        /// </summary>
        public override async Task OnFinishAsync()
        {
            // The finish is logged the same way as a continue.
            _interviewService.LogSurveyAction($"Page{CurrentPageId}");
            // Incentives are written first, so they and the answers below are both in the survey
            // when CloseSurvey saves it.
            await EvaluateIncentives();

            var survey = _interviewService.CurrentSurvey;
            // Without a current survey nothing is written here, but CloseSurvey and SurveySaved
            // still run.
            if (survey != null)
            {
                // A null alternative brand sets both the id and the name to null.
                survey.AlternativeBrandId = AlternativeBrandSelected?.Id;
                survey.AlternativeBrandName = AlternativeBrandSelected?.Name;

                // Answer ids are temporary, negative and below every stored or listed answer's, as
                // the questionnaire makes them.
                var answers = survey.QuestionsAnswers ?? new List<QuestionAnswer>();
                // The lowest id among stored answers and answers already on the survey, or 0 when
                // there are none. Example: ids -7 and -3 give -7, so the new answers get -8, -9
                // and so on; with no answers anywhere they start at -1.
                var answerId = (await _databaseService.GetRepository<QuestionAnswer>().GetAllAsync(10000, 0)).Concat(answers).Select(a => a.Id).DefaultIfEmpty(0).Min();
                // Answers already on the survey stay first. Each dynamic answer with a non-empty
                // value, from every page, follows with the next id, its PageQuestion id and this
                // survey's id; empty answers are left out.
                survey.QuestionsAnswers = answers.Concat(DQQuestions.Values.SelectMany(q => q).Where(dq => !string.IsNullOrEmpty(dq.AnswerValue))
                    .Select(dq => new QuestionAnswer { Id = --answerId, PageQuestionId = dq.CurrentPageQuestion.Id, AnswerValue = dq.AnswerValue, SurveyId = survey.Id })).ToList();
            }

            // The survey is closed before SurveySaved(true) runs, so the signature views clear
            // their pads only after the save.
            await _interviewService.CloseSurvey();
            SurveySaved?.Invoke(true);
        }

        /// <summary>
        /// Saves the survey as it stands, starts the next one and returns to the first page.
        /// </summary>
        public override async Task NoCaseInterview()
        {
            // Close, new survey, clear, navigate: the next survey exists before the first page is
            // shown again.
            await _interviewService.CloseSurvey();
            await _interviewService.NewSurvey();
            // Answers are cleared before returning, so the first page shows empty fields.
            ClearUi();
            await BackToFirstPageAsync();
        }

        /// <summary>
        /// Drops the survey without saving (the service then clears the screen), starts the next
        /// one, returns to the first page and asks for the next consumer's phone.
        /// </summary>
        private async Task OnCancelInterviewAsync(int pageId)
        {
            // The true argument separates a cancel from a no case, whose CloseSurvey call has no
            // argument.
            await _interviewService.CloseSurvey(true);
            await _interviewService.NewSurvey();
            // On page 0 the interview is already at its first page, so only later pages pop back.
            if (pageId > 0)
                await BackToFirstPageAsync();

            // The phone popup is built after the new survey exists and is pushed above the first
            // page.
            var popup = new OTPPopup
            {
                BindingContext = new OTPViewModel(_interviewNavigationViewModel, null, null, _interviewNavigationViewModel.CountryCodes)
            };
            await PopupNavigation.Instance.PushAsync(popup);
        }

        private async Task BackToFirstPageAsync()
        {
            // CurrentPageId is set to 0 before the pop, so it already names the first page while
            // the pop runs.
            CurrentPageId = 0;
            // Needs App.SurveyNavigationPage, which the interview page sets when it is built; the
            // pop is not animated.
            await App.SurveyNavigationPage.Navigation.PopToRootAsync(false);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Empties every answer for the next consumer. The proposed product is left alone: the
        /// conclusion page sets it again.
        /// </summary>
        private void ClearUi()
        {
            // Segments go back to -1 and AgeGroup to Invalid, the values IsAnswered reads as
            // unanswered.
            AgeGroup = Core.Enumerations.Reporting.AgeGroup.Invalid;
            AgeVerificationSelected = false;
            GenderSegmentSelected = -1;
            SmokerSegmentSelected = -1;
            ValueYesNo = -1;
            ProductPucharsedSegment = -1;
            ProductQuantity2 = 0;
            ProductQuantity3 = 0;
            AlternativeBrandSelected = null;
            BrandSelected = null;
            Brand2Selected = null;
            Brand3Selected = null;
            ProductSelected = null;
            Product2Selected = null;
            Product3Selected = null;
            ProposedProductSelected2 = null;
            ProposedProductSelected3 = null;
            ConfigurableField12ProductSelected = null;
            ValuePickList = null;
            ConfigurableField6Value = null;
            ConfigurableField7Value = null;
            ConfigurableField8Value = null;
            ConfigurableField9Value = null;
            ConfigurableField10Value = null;
            ConfigurableField11Value = null;
            Comments = null;
            // Signatures return to null so IsAnswered sees them as not given for the next
            // consumer.
            SignatureAtStart = null;
            SignatureAtEnd = null;
            Taste = 0;
            Price = 0;
            Appeareance = 0;
            BoxSize = 0;
            GlobalFirstName = null;
            GlobalLastName = null;
            GlobalEmail = null;
            GlobalPhoneNumber = null;
            GlobalPhoneCode = null;
            GlobalConsent = false;
            GlobalAddressFirstLine = null;
            GlobalAddressCity = null;
            GlobalAddressZipCode = null;
            GlobalAddressCountry = null;
            // With IncentiveData null, EvaluateIncentives writes empty slots and a total of 0.
            IncentiveData = null;
            ShowIncentive = false;
        }

        /// <summary>
        /// Loads the active products of the chosen brand (or sub-brand) into the matching list,
        /// by name.
        /// </summary>
        private async Task InitializeProduct(string propertyName)
        {
            // The brand is picked from the property name: Brand2Selected and Brand3Selected use
            // their own brand, and any other name, SubBrandSelected included, uses BrandSelected.
            var brand = propertyName == nameof(Brand2Selected) ? Brand2Selected : propertyName == nameof(Brand3Selected) ? Brand3Selected : BrandSelected;
            // Active sub-brands are kept by their own id when called for SubBrandSelected,
            // otherwise by the chosen brand's id, so a sub-brand call lists only that sub-brand's
            // products.
            var subBrandIds = (await _databaseService.GetRepository<SubBrand>().GetAllAsync(filter: s => !s.Inactive))
                .Where(s => propertyName == nameof(SubBrandSelected) ? s.Id == SubBrandSelected?.Id : s.BrandId == brand?.Id)
                .Select(s => s.Id)
                .ToList();
            // Active products of the kept sub-brands, sorted by name.
            var products = new ObservableCollection<Data.Entities.Models.Product>(
                (await _databaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync(filter: p => !p.Inactive))
                    .Where(p => subBrandIds.Contains(p.SubBrandId))
                    .OrderBy(p => p.Name));

            // Example: called with nameof(Brand3Selected) the list goes to ProductsToShow3; with
            // nameof(SubBrandSelected) or nameof(BrandSelected) it goes to ProductsToShow.
            switch (propertyName)
            {
                case nameof(Brand2Selected):
                    ProductsToShow2 = products;
                    break;
                case nameof(Brand3Selected):
                    ProductsToShow3 = products;
                    break;
                default:
                    ProductsToShow = products;
                    // HasBrand is set only for the first list; it is false when the brand has no
                    // active products.
                    HasBrand = products.Any();
                    break;
            }
        }

        /// <summary>
        /// The consumer passes the age check when it is not shown or the adult switch is on.
        /// </summary>
        private Task EnableDisableControlsByAgeGroup()
        {
            // Example: check shown and switch off gives false; check hidden gives true whatever
            // the switch.
            IsNotUnderAge = !IsVisibleAgeVerification || AgeVerificationSelected;
            // The smoker gate follows every time, because AllowSurvey depends on IsNotUnderAge.
            return EnableDisableControlsBySmokeEnable();
        }

        /// <summary>
        /// Segment 1 of the smoker question means non-smoker.
        /// </summary>
        private Task EnableDisableControlsBySmokeEnable()
        {
            // Example: an adult with segment 0 may continue; segment 1 may not; no answer yet (-1)
            // still allows the survey.
            AllowSurvey = IsNotUnderAge && SmokerSegmentSelected != 1;
            return Task.FromResult(0);
        }

        private async Task UpdateProposedProductAsync()
        {
            await FindProposedProduct();
            await InitializeKeyVisualProductAsync();
        }

        /// <summary>
        /// Copies the incentive rows, in order, into the survey's five incentive slots; the total
        /// quantity is the sum of the rows' quantities.
        /// </summary>
        private Task EvaluateIncentives()
        {
            // Without a current survey there is nothing to write.
            var survey = _interviewService.CurrentSurvey;
            if (survey == null)
                return Task.FromResult(0);

            // A null IncentiveData is treated as no rows.
            var rows = IncentiveData?.ToList() ?? new List<IncentiveModel>();
            // Returns null past the last row, so a slot without a row gets a null id, code and
            // name.
            IncentiveModel Row(int index) => index < rows.Count ? rows[index] : null;

            survey.Incentive1Id = Row(0)?.Id;
            survey.Incentive1Code = Row(0)?.IncentiveCode;
            survey.Incentive1Name = Row(0)?.IncentiveName;
            // The ?? 0 gives an empty slot a quantity of 0 instead of null.
            survey.Incentive1Quantity = Row(0)?.IncentiveQty ?? 0;
            survey.Incentive2Id = Row(1)?.Id;
            survey.Incentive2Code = Row(1)?.IncentiveCode;
            survey.Incentive2Name = Row(1)?.IncentiveName;
            survey.Incentive2Quantity = Row(1)?.IncentiveQty ?? 0;
            survey.Incentive3Id = Row(2)?.Id;
            survey.Incentive3Code = Row(2)?.IncentiveCode;
            survey.Incentive3Name = Row(2)?.IncentiveName;
            survey.Incentive3Quantity = Row(2)?.IncentiveQty ?? 0;
            survey.Incentive4Id = Row(3)?.Id;
            survey.Incentive4Code = Row(3)?.IncentiveCode;
            survey.Incentive4Name = Row(3)?.IncentiveName;
            survey.Incentive4Quantity = Row(3)?.IncentiveQty ?? 0;
            survey.Incentive5Id = Row(4)?.Id;
            survey.Incentive5Code = Row(4)?.IncentiveCode;
            survey.Incentive5Name = Row(4)?.IncentiveName;
            survey.Incentive5Quantity = Row(4)?.IncentiveQty ?? 0;
            // Example: rows with quantities 2 and 3 fill slots 1 and 2, leave 3 to 5 empty, and
            // give a total of 5. Every row counts in the total, a sixth row included although it
            // has no slot.
            survey.IncentiveQuantity = rows.Sum(r => r.IncentiveQty);
            // HasIncentive follows the total, so rows whose quantities are all 0 give false.
            survey.HasIncentive = survey.IncentiveQuantity > 0;

            return Task.FromResult(0);
        }

        /// <summary>
        /// Labels, choices and phone settings of the configurable fields come from the first
        /// ConfigurableFields row; the quantity input follows the general settings.
        /// </summary>
        private async Task InitializeConfigurationFields()
        {
            // Only the first ConfigurableFields row is read; with no row the labels, choices and
            // phone settings keep their current values.
            var fields = (await _databaseService.GetRepository<ConfigurableFields>().GetAllAsync()).FirstOrDefault();
            if (fields != null)
            {
                // The label comes from LabelPickList. For the choices below, the text "A, B;;C"
                // gives A, B and C: empty pieces are dropped by the split, whitespace-only pieces
                // by the Where, and each kept piece is trimmed.
                QuestionTextConfigurableF2 = fields.LabelPickList;
                // Both ',' and ';' separate the choices; each choice is its own text and value.
                ValuesPickList = new ObservableCollection<SelectEntry>((fields.ValuesPickList ?? string.Empty)
                    .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(v => !string.IsNullOrWhiteSpace(v))
                    .Select(v => new SelectEntry { Text = v.Trim(), Value = v.Trim() }));
                QuestionTextUnderAgeVerification = fields.LabelYesNo;
                FirstRange = fields.FirstRange;
                SecondRange = fields.SecondRange;
                ThirdRange = fields.ThirdRange;
                FourthRange = fields.FourthRange;
                FifthRange = fields.FifthRange;
                QuestionTextSignatureAtStart = fields.LabelSignatureFieldStart;
                QuestionTextConfigurableF6 = fields.ConfigurableField6;
                QuestionTextConfigurableF7 = fields.ConfigurableField7;
                QuestionTextConfigurableF8 = fields.ConfigurableField8;
                QuestionTextConfigurableF9 = fields.ConfigurableField9;
                QuestionTextConfigurableF10 = fields.ConfigurableField10;
                QuestionTextConfigurableF11 = fields.ConfigurableField11;
                QuestionTextConfigurableF12 = fields.ConfigurableField12;
                // Phone settings and the mandatory flags of fields 9 to 12 are copied as they
                // stand, so the entries and IsMandatory see the settings' own values.
                IsPhoneConfigurableField9 = fields.IsConfigurableField9PhoneNumber;
                IsPhoneConfigurableField10 = fields.IsConfigurableField10PhoneNumber;
                IsPhoneConfigurableField11 = fields.IsConfigurableField11PhoneNumber;
                MinPhoneLengthConfigurableField9 = fields.MinPhoneLengthConfigurableField9;
                MinPhoneLengthConfigurableField10 = fields.MinPhoneLengthConfigurableField10;
                MinPhoneLengthConfigurableField11 = fields.MinPhoneLengthConfigurableField11;
                MaxPhoneLengthConfigurableField9 = fields.MaxPhoneLengthConfigurableField9;
                MaxPhoneLengthConfigurableField10 = fields.MaxPhoneLengthConfigurableField10;
                MaxPhoneLengthConfigurableField11 = fields.MaxPhoneLengthConfigurableField11;
                IsMandatoryConfigurableF9 = fields.MandatoryConfigurableField9;
                IsMandatoryConfigurableF10 = fields.MandatoryConfigurableField10;
                IsMandatoryConfigurableF11 = fields.MandatoryConfigurableField11;
                IsMandatoryConfigurableF12 = fields.MandatoryConfigurableField12;
            }

            // A null setting means numeric input; exactly one of the two input modes ends up on.
            UseDropdownNumericIncetives = _configuration.UseDropdownNumericIncetives ?? false;
            UseNumericIncetives = !UseDropdownNumericIncetives;
            // The age and smoker gates are recomputed once the settings are in.
            await EnableDisableControlsByAgeGroup();
        }

        /// <summary>
        /// A new proposed product is shown on the product page.
        /// </summary>
        private void InterviewService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ProposedProduct changes are followed; other properties of the service are
            // ignored.
            if (e.PropertyName == nameof(InterviewService.ProposedProduct))
                ProductToShow = _interviewService.ProposedProduct;
        }

        private bool PageHolds(int pageId, string questionName)
        {
            // True when any question with that view name sits on the given page.
            return QuestionFields.Any(q => q.Value == pageId && q.Key.QuestionName == questionName);
        }

        /// <summary>
        /// The configurable fields 9 to 12 can also be made mandatory in their settings.
        /// </summary>
        private bool IsMandatory(PageQuestion question)
        {
            // Example: ConfigurableF10FieldView with isMandatory false is still mandatory when
            // IsMandatoryConfigurableF10 is true; every other name relies on isMandatory alone.
            return question.isMandatory || question.QuestionName switch
            {
                "ConfigurableF9FieldView" => IsMandatoryConfigurableF9,
                "ConfigurableF10FieldView" => IsMandatoryConfigurableF10,
                "ConfigurableF11FieldView" => IsMandatoryConfigurableF11,
                "ConfigurableF12FieldView" => IsMandatoryConfigurableF12,
                _ => false,
            };
        }

        /// <summary>
        /// Segments answer with an index of 0 or more, pickers with a selection, texts with a
        /// non-empty value. Dynamic questions answer through their own view model; views with
        /// nothing to fill in always count as answered.
        /// </summary>
        private bool IsAnswered(PageQuestion question)
        {
            switch (question.QuestionName)
            {
                case "GenderFieldView": return GenderSegmentSelected >= 0;
                // AgeGroup is compared with 0, so Invalid counts as no answer.
                case "AgeVerificationFieldView": return AgeGroup >= 0;
                case "SmokerFieldView": return SmokerSegmentSelected >= 0;
                case "UnderAgeVerificationFieldView": return ValueYesNo >= 0;
                case "SolvatiaProductFieldView": return ProductPucharsedSegment >= 0;
                case "BrandCurrentProductFieldView": return ProductSelected != null;
                case "BrandCurrentProduct2FieldView": return Product2Selected != null;
                case "BrandCurrentProduct3FieldView": return Product3Selected != null;
                case "AlternativeBrandFieldView": return AlternativeBrandSelected != null;
                // Consent is read from the current survey, not from a property here; with no
                // survey it counts as not answered.
                case "ConsentFieldView": return _interviewService.CurrentSurvey?.ConsentLetter == true;
                case "ConfigurableF2FieldView": return ValuePickList != null;
                case "ConfigurableF6FieldView": return !string.IsNullOrEmpty(ConfigurableField6Value);
                case "ConfigurableF7FieldView": return !string.IsNullOrEmpty(ConfigurableField7Value);
                case "ConfigurableF8FieldView": return !string.IsNullOrEmpty(ConfigurableField8Value);
                case "ConfigurableF9FieldView": return !string.IsNullOrEmpty(ConfigurableField9Value);
                case "ConfigurableF10FieldView": return !string.IsNullOrEmpty(ConfigurableField10Value);
                case "ConfigurableF11FieldView": return !string.IsNullOrEmpty(ConfigurableField11Value);
                case "ConfigurableF12FieldView": return !string.IsNullOrEmpty(ConfigurableField12Value);
                case "CommentsFieldView": return !string.IsNullOrEmpty(Comments);
                case "SignatureAtStartFieldView": return SignatureAtStart != null;
                case "SignatureAtEndFieldView": return SignatureAtEnd != null;
                case "SurveyFirstName": return !string.IsNullOrEmpty(GlobalFirstName);
                case "SurveyLastName": return !string.IsNullOrEmpty(GlobalLastName);
                case "SurveyEmail": return !string.IsNullOrEmpty(GlobalEmail);
                case "SurveyPhoneNumber": return !string.IsNullOrEmpty(GlobalPhoneNumber);
                // The contact consent must be true; false counts as unanswered.
                case "SurveyConsent": return GlobalConsent;
                case "SurveyAddressFirstLine": return !string.IsNullOrEmpty(GlobalAddressFirstLine);
                case "SurveyAddressCity": return !string.IsNullOrEmpty(GlobalAddressCity);
                case "SurveyAddressZipCode": return !string.IsNullOrEmpty(GlobalAddressZipCode);
                case "SurveyAddressCountry": return !string.IsNullOrEmpty(GlobalAddressCountry);
                default:
                    // Any other name is looked up among the current page's dynamic questions,
                    // matched with == on the PageQuestion.
                    var dq = DQQuestions.ContainsKey(CurrentPageId) ? DQQuestions[CurrentPageId].FirstOrDefault(d => d.CurrentPageQuestion == question) : null;
                    // A question that is not a dynamic question of this page counts as answered; a
                    // dynamic one needs a non-empty AnswerValue.
                    return dq == null || !string.IsNullOrEmpty(dq.AnswerValue);
            }
        }

        /// <summary>
        /// The field views of type TView on the current page.
        /// </summary>
        private IEnumerable<TView> PageViews<TView>() where TView : Element
        {
            // The page is found by PageId among the parent's pages; when none matches, no views
            // are returned.
            var page = _interviewNavigationViewModel.Pages.OfType<InterviewBasePage>().FirstOrDefault(p => p.PageId == CurrentPageId);
            // Descendants is an iterator, so the tree is walked only as far as the caller
            // enumerates.
            return page == null ? Enumerable.Empty<TView>() : Descendants(page).OfType<TView>();
        }

        /// <summary>
        /// Static: it reads only the element it is given and its logical children.
        /// </summary>
        private static IEnumerable<Element> Descendants(Element element)
        {
            // Depth-first through the logical tree: each child is yielded before its own children.
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Assigns and raises PropertyChanged with the calling property's name on every call; there
        /// is no equality test, so setting the same value notifies again.
        /// </summary>
        private void Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected override void Dispose(bool disposing)
        {
            // The handler and token source are released only when disposing is true; the base
            // class is called in both cases.
            if (disposing)
            {
                _interviewService.PropertyChanged -= InterviewService_PropertyChanged;
                cts?.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
