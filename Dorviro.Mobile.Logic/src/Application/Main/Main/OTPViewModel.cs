/*
 * Runs a popup that checks a phone number with a one-time code before an interview goes on.
 * OnConfirmPhoneNo loads or creates the OTP settings for the current activity type. It turns the
 * number away once it has reached the limit of confirmed codes, otherwise it sends a four-digit
 * code through OTPService and starts a one-second countdown that ends by revealing Resend.
 * ConfirmOTP joins the four entered values, finds the latest pending record for the remembered
 * number, and marks it confirmed or expired. The Is... flags switch the popup between the number
 * step and the code step. otpConfiguration, currentPhoneNo and otpActivity are all set on the
 * confirm-number path, so resend and code confirmation need that path to have run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Information;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Conclusion;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Application.Sync;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Remote.Core.Models;
using Dorviro.Mobile.Storage.Core.Services;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Dorviro.Mobile.Logic.Application.Main.Main
{
    /// <summary>
    /// The Is... flags below form two screen states. The phone-number step shows the entry, the
    /// consumer segment and the confirm button. The code step shows the OTP segment, the countdown
    /// message, Cancel and, later, Resend. The constructor and OnCancelInterviewCommand set the
    /// first state; OnConfirmPhoneNo sets the second.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public class OTPViewModel : ThemableViewModel
    {
        /// <summary>
        /// Resolved in the constructor and used for every validation and error message in this
        /// class.
        /// </summary>
        public IDialogService _dialogService;

        public Dictionary<string, string> CountryCodesSource;
        private List<string> _countryCodes = new List<string>();
        OTPService _otpService;
        string phoneCode;
        string _countryCodeSelected;
        protected InterviewService _interviewService;
        private LoginService loginService;
        private OTPService oTPService;

        public ThemeService Theme { get; set; }

        public ITranslationService T { get; set; }
        protected IDatabaseService Database { get; set; }

        public List<string> CountryCodes
        {
            get { return _countryCodes; }
            set
            {
                _countryCodes = value;
                base.OnPropertyChanged("CountryCodes");
            }
        }
        /// <summary>
        /// The constructor sets this to the first country code that contains +880, or to null when
        /// the list holds none.
        /// </summary>
        public string CountryCodeSelected
        {
            get { return _countryCodeSelected; }
            set
            {
                _countryCodeSelected = value;
                base.OnPropertyChanged("CountryCodeSelected");
            }
        }
        private List<string> _countryCodesSurveyPhone;

        public List<string> CountryCodesSurveyPhone
        {
            get { return _countryCodesSurveyPhone; }
            set
            {
                _countryCodesSurveyPhone = value;
                base.OnPropertyChanged("CountryCodesSurveyPhone");
            }
        }
        private string _countryCodeSurveyPhoneSelected;

        public string CountryCodeSurveyPhoneSelected
        {
            get { return _countryCodeSurveyPhoneSelected; }
            set
            {
                _countryCodeSurveyPhoneSelected = value;
                base.OnPropertyChanged("CountryCodeSurveyPhoneSelected");
            }
        }
        private int _minPhoneLengthSurveyPhoneNumber;
        public int MinPhoneLengthSurveyPhoneNumber
        {
            get { return _minPhoneLengthSurveyPhoneNumber; }
            set
            {
                _minPhoneLengthSurveyPhoneNumber = value;
                base.OnPropertyChanged("MinPhoneLengthSurveyPhoneNumber");
            }
        }
        private int _maxPhoneLengthSurveyPhoneNumber;
        public int MaxPhoneLengthSurveyPhoneNumber
        {
            get { return _maxPhoneLengthSurveyPhoneNumber; }
            set
            {
                _maxPhoneLengthSurveyPhoneNumber = value;
                base.OnPropertyChanged("MaxPhoneLengthSurveyPhoneNumber");
            }
        }
        private bool _isSurveyPhoneNumber;
        public bool IsSurveyPhoneNumber
        {
            get { return _isSurveyPhoneNumber; }
            set
            {
                _isSurveyPhoneNumber = value;
                base.OnPropertyChanged("IsSurveyPhoneNumber");
            }
        }
        private bool _isEntryVisible;

        public bool IsEntryVisible
        {
            get { return _isEntryVisible; }
            set
            {
                _isEntryVisible = value;
                base.OnPropertyChanged("IsEntryVisible");
            }
        }
        private bool _isConsumerPhoneNoVisible;

        public bool IsConsumerPhoneNoVisible
        {
            get { return _isConsumerPhoneNoVisible; }
            set
            {
                _isConsumerPhoneNoVisible = value;
                base.OnPropertyChanged("IsConsumerPhoneNoVisible");
            }
        }
        private bool _isPhoneNoVisible;

        public bool IsPhoneNoVisible
        {
            get { return _isPhoneNoVisible; }
            set
            {
                _isPhoneNoVisible = value;
                base.OnPropertyChanged("IsPhoneNoVisible");
            }
        }
        private bool _isOTPSegment;

        public bool IsOTPSegment
        {
            get { return _isOTPSegment; }
            set
            {
                _isOTPSegment = value;
                base.OnPropertyChanged("IsOTPSegment");
            }
        }
        private bool _isConsumerSegement;

        public bool IsConsumerSegement
        {
            get { return _isConsumerSegement; }
            set
            {
                _isConsumerSegement = value;
                base.OnPropertyChanged("IsConsumerSegement");
            }
        }
        private bool _isPNConfirmButton;

        public bool IsPNConfirmButton
        {
            get { return _isPNConfirmButton; }
            set
            {
                _isPNConfirmButton = value;
                base.OnPropertyChanged("IsPNConfirmButton");
            }
        }
        /// <summary>
        /// Seconds left before Resend appears, counted down by the timers in OnConfirmPhoneNo and
        /// OnResendAsync. It shows the configured resend time down to 1 and is never set to 0.
        /// </summary>
        private int _otpTimer;

        public int OTPTimer
        {
            get { return _otpTimer; }
            set
            {
                _otpTimer = value;
                base.OnPropertyChanged("OTPTimer");
            }
        }
        private bool _isOTPMessageVisible;

        public bool IsOTPMessageVisible
        {
            get { return _isOTPMessageVisible; }
            set
            {
                _isOTPMessageVisible = value;
                base.OnPropertyChanged("IsOTPMessageVisible");
            }
        }
        private bool _isResendVisible;

        public bool IsResendVisible
        {
            get { return _isResendVisible; }
            set
            {
                _isResendVisible = value;
                base.OnPropertyChanged("IsResendVisible");
            }
        }
        private bool _isCancelVisible;

        public bool IsCancelVisible
        {
            get { return _isCancelVisible; }
            set
            {
                _isCancelVisible = value;
                base.OnPropertyChanged("IsCancelVisible");
            }
        }
        public string GlobalPhoneCode
        {
            get { return phoneCode; }
            set
            {
                phoneCode = value;
                base.OnPropertyChanged("GlobalPhoneCode");
            }
        }
        string _globalPhoneNumber;
        /// <summary>
        /// Holds the typed number and then, for a short time, the 880-prefixed one. SendOTP clears
        /// it after each attempt, so it is empty once the code step shows. The setter trims, so "
        /// 1700000000 " is stored as "1700000000".
        /// </summary>
        public string GlobalPhoneNumber
        {
            get { return _globalPhoneNumber; }
            set
            {
                _globalPhoneNumber = value?.Trim();
                base.OnPropertyChanged("GlobalPhoneNumber");

            }
        }
        private string _value1;

        /// <summary>
        /// Value1 to Value4 are joined in that order by ConfirmOTP. Each setter trims, and all four
        /// are cleared after a mismatch.
        /// </summary>
        public string Value1
        {
            get { return _value1; }
            set
            {
                _value1 = value?.Trim();
                base.OnPropertyChanged("Value1");
            }
        }
        private string _value2;

        public string Value2
        {
            get { return _value2; }
            set
            {
                _value2 = value?.Trim();
                base.OnPropertyChanged("Value2");
            }
        }
        private string _value3;

        public string Value3
        {
            get { return _value3; }
            set
            {
                _value3 = value?.Trim();
                base.OnPropertyChanged("Value3");
            }
        }
        private string _value4;

        public string Value4
        {
            get { return _value4; }
            set
            {
                _value4 = value?.Trim();
                base.OnPropertyChanged("Value4");
            }
        }
        #region Commands

        /// <summary>
        /// Each read of a command property builds a new AsyncRelayCommand, and its can-execute
        /// check always returns true.
        /// </summary>
        public ICommand ConfirmOTPCommand
        {
            get
            {
                return new AsyncRelayCommand(
                    ConfirmOTP,
                    () => { return true; },
                    this
                );
            }
        }
        public ICommand ResendCommand
        {
            get
            {
                return new AsyncRelayCommand(
                    OnResendAsync,
                    () => { return true; },
                    this
                );
            }
        }
        public ICommand ConfirmCommand
        {
            get
            {
                return new AsyncRelayCommand(
                    OnConfirmPhoneNo,
                    () => { return true; },
                    this
                );
            }
        }
        public ICommand BackCommand
        {
            get
            {
                return new AsyncRelayCommand(
                     OnBackAsync,
                    () => { return true; },
                    this
                );
            }
        }
        public ICommand CloseActivityCommand
        {
            get
            {
                return new AsyncRelayCommand(
                     OnCloseActivityAsync,
                    () => { return true; },
                    this
                );
            }
        }
        public ICommand CancelInterviewCommand
        {
            get
            {
                return new AsyncRelayCommand(
                     OnCancelInterviewCommand,
                    () => { return true; },
                    this
                );
            }
        }
        #endregion

        /// <summary>
        /// The 880-prefixed number from the last successful limit check in OnConfirmPhoneNo. It
        /// outlives GlobalPhoneNumber, which SendOTP clears, and ConfirmOTP looks records up by it.
        /// </summary>
        private string currentPhoneNo = "";


        #region Constructor
        InterviewNavigationViewModel _interviewNavigationViewModel;
        /// <summary>
        /// Services come from DependencyResolver. The translation service is initialised with the
        /// OTPPopup texts, which the failure branch of SendOTP reads through T.
        /// </summary>
        public OTPViewModel(InterviewNavigationViewModel interviewNavigationViewModel, LoginService loginService = null, OTPService otpService = null, List<string> countryCodes = null)
        {
            this.Theme = DependencyResolver.Current.Get<ThemeService>();
            this.T = DependencyResolver.Current.Get<ITranslationService>();
            this.T.Initialize("OTPPopup");
            _interviewService = DependencyResolver.Current.Get<InterviewService>();
            _dialogService = DependencyResolver.Current.Get<IDialogService>();
            _otpService = DependencyResolver.Current.Get<OTPService>();
            _interviewNavigationViewModel = interviewNavigationViewModel;
            Database = DependencyResolver.Current.Get<IDatabaseService>();

            if (countryCodes == null)
            {
                countryCodes = new List<string>();
            }
            // An empty list, including a non-null empty one passed in by the caller, gets +880
            // added, so the lookup below finds a match in that case.
            if (countryCodes.Count == 0)
            {
                countryCodes.Add("+880");
            }

            CountryCodeSelected = countryCodes.Where(stringToCheck => stringToCheck.Contains("+880")).FirstOrDefault();

            MinPhoneLengthSurveyPhoneNumber = 10;
            MaxPhoneLengthSurveyPhoneNumber = 10;
            CountryCodesSurveyPhone = countryCodes;
            // Starts at the phone-number step, using the same flag values that
            // OnCancelInterviewCommand restores.
            IsEntryVisible = true;
            IsPhoneNoVisible = true;
            IsConsumerPhoneNoVisible = true;
            IsOTPSegment = false;
            IsConsumerSegement = true;
            IsPNConfirmButton = true;
            IsOTPMessageVisible = false;
            IsResendVisible = false;
            IsCancelVisible = false;
        }
        /// <summary>
        /// The record last filled by SendOTP; OnResendAsync sends it again.
        /// </summary>
        Data.Entities.Models.OTP otpActivity;
        /// <summary>
        /// Filled by InitializeAsync and null until then; OnResendAsync and ConfirmOTP read it.
        /// </summary>
        OTPConfiguration otpConfiguration;
        /// <summary>
        /// Reads up to 10000 configuration rows and keeps the first one whose ActivityTypeId
        /// matches the current activity type. If none matches, it builds and saves defaults: codes
        /// valid for 120 seconds, a 10-second resend countdown, at most 5 confirmed codes per
        /// number, and a resend limit of 10.
        /// </summary>
        public async Task InitializeAsync()
        {
            var list = await Database.GetRepository<OTPConfiguration>().GetAllAsync(10000, 0);
            otpConfiguration = list.FirstOrDefault(c => c.ActivityTypeId == _interviewService.CurrentActivityType.Id);
            if (otpConfiguration == null)
            {
                otpConfiguration = new OTPConfiguration();
                otpConfiguration.ActivityTypeId = _interviewService.CurrentActivityType.Id;
                otpConfiguration.OtpValidityTime = 120;
                otpConfiguration.OtpResendTime = 10;
                otpConfiguration.OtpLimit = 5;
                otpConfiguration.OtpResendLimit = 10;
                await Database.GetRepository<OTPConfiguration>().SaveAsync(otpConfiguration);
            }
        }
        #endregion


        #region Commands Method
        /// <summary>
        /// Returns the popup to the phone-number step. It awaits nothing, so it finishes
        /// synchronously. SendOTP also calls it when a send fails.
        /// </summary>
        public async Task OnCancelInterviewCommand()
        {
            IsEntryVisible = true;
            IsPhoneNoVisible = true;
            IsConsumerPhoneNoVisible = true;
            IsOTPSegment = false;
            IsConsumerSegement = true;
            IsPNConfirmButton = true;
            IsOTPMessageVisible = false;
            IsResendVisible = false;
            IsCancelVisible = false;
        }
        public async Task OnConfirmPhoneNo()
        {
            var isValid = false;
            if (string.IsNullOrEmpty(GlobalPhoneNumber))
            {
                await _dialogService.ShowMessage("Please enter contact number!", "Contact No Error", "Ok", null, null, null);
                return;
            }
            // Reloads otpConfiguration on every confirm, so the settings in force at that moment
            // are the ones used for this number.
            await InitializeAsync();
            // Adds the country prefix without a plus sign. For example, "1700000000" becomes
            // "8801700000000", the form stored in ContactNo and in currentPhoneNo.
            GlobalPhoneNumber = "880" + GlobalPhoneNumber;
            currentPhoneNo = GlobalPhoneNumber;
            // Counts only confirmed codes (IsSuccessful with status 1) for this number and
            // activity type. Pending records (status 0) and expired ones (status 2) do not count.
            var confirmedInterviews = await Database.GetRepository<Dorviro.Mobile.Data.Entities.Models.OTP>().Count(c => c.ContactNo == GlobalPhoneNumber && c.ActivityTypeId == _interviewService.CurrentActivityType.Id && c.IsSuccessful && c.OTPStatus == 1);
            // With the default limit of 5, a number with 4 confirmed codes goes on, while one with
            // 5 is turned away and the entry is cleared.
            if (otpConfiguration.OtpLimit > confirmedInterviews)
            {
                isValid = true;
            }
            else
            {
                GlobalPhoneNumber = "";
                await _dialogService.ShowMessage("This user is already interviewed!", "OTP Error", "Ok", null, null, null);
                return;
            }
            if (isValid)
            {
                IsEntryVisible = false;
                IsPhoneNoVisible = false;
                IsConsumerPhoneNoVisible = false;
                IsOTPSegment = true;
                IsConsumerSegement = false;
                IsPNConfirmButton = false;
                IsOTPMessageVisible = true;
                IsResendVisible = false;
                IsCancelVisible = true;

                // The timer callback below captures seconds and counts it down.
                int seconds = otpConfiguration.OtpResendTime;

                OTPTimer = seconds;
                await SendOTP(new Data.Entities.Models.OTP());
                // Device.StartTimer repeats the callback while it returns true. With a resend time
                // of 10, the ticks show 10, 9, … 1; the eleventh tick, about eleven seconds in,
                // hides the countdown message, reveals Resend and stops the timer.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    if (seconds > 0)
                    {
                        OTPTimer = seconds;
                        seconds--;
                        return true; // can run
                    }
                    IsOTPMessageVisible = false;
                    IsResendVisible = true;
                    return false; // cannot run
                });
            }


        }
        /// <summary>
        /// Needs OnConfirmPhoneNo to have run first, because otpConfiguration and otpActivity come
        /// from that path.
        /// </summary>
        public async Task OnResendAsync()
        {
            IsOTPMessageVisible = true;
            IsResendVisible = false;
            int seconds = otpConfiguration.OtpResendTime;

            OTPTimer = seconds;
            // SendOTP refuses an empty number and cleared it after the last send. The number is
            // therefore restored from the previous record, which already carries the 880 prefix.
            GlobalPhoneNumber = otpActivity.ContactNo;
            // Refills the same record object with a new code and a new generate time instead of
            // creating a new record.
            await SendOTP(otpActivity);

            // Same countdown as in OnConfirmPhoneNo: it shows the resend time down to 1, then
            // swaps the message for Resend.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (seconds > 0)
                {
                    OTPTimer = seconds;
                    seconds--;
                    return true; // can run
                }
                IsOTPMessageVisible = false;
                IsResendVisible = true;
                return false; // cannot run
            });
        }
        /// <summary>
        /// Reads four bytes from the cryptographic generator as an unsigned integer and reduces it
        /// modulo the range, so maxValue itself is never returned. For (1000, 9999) the range is
        /// 8999: a draw of 9000 gives 9000 % 8999 = 1, so the result is 1001, and results run from
        /// 1000 to 9998.
        /// </summary>
        private static int NextSecureNumber(int minValue, int maxValue)
        {
            using (var generator = RandomNumberGenerator.Create())
            {
                var bytes = new byte[4];
                generator.GetBytes(bytes);
                uint range = (uint)(maxValue - minValue);
                return minValue + (int)(BitConverter.ToUInt32(bytes, 0) % range);
            }
        }
        private async Task SendOTP(Data.Entities.Models.OTP otpactivity)
        {
            if (string.IsNullOrEmpty(GlobalPhoneNumber))
            {
                await _dialogService.ShowMessage("Please enter contact number!", "Contact No Error", "Ok", null, null, null);
                return;
            }
            // Always a four-digit number from 1000 to 9998; the same value goes into the message
            // text and into OTPCode.
            int otpRnddigit = NextSecureNumber(1000, 9999);
            string msg = "Please use this OTP: " + otpRnddigit;
            try
            {
                if (otpactivity == null)
                {
                    otpactivity = new Data.Entities.Models.OTP();
                }
                otpactivity.ContactNo = GlobalPhoneNumber;
                otpactivity.Message = msg;
                otpactivity.OTPCode = otpRnddigit;
                // Local time. ConfirmOTP subtracts it from DateTime.Now to measure the validity
                // window.
                otpactivity.OTPGenerateTime = DateTime.Now;
                otpactivity.UserId = _interviewService.UserIdentity.Id;
                otpactivity.ActivityTypeId = _interviewService.CurrentActivityType.Id;
                // otpActivity is set before the send is awaited and keeps this object. The value
                // the service returns goes only to the local variable.
                otpActivity = otpactivity;
                otpactivity = await _otpService.SendOTP(otpactivity);
                GlobalPhoneNumber = "";
            }
            catch (Exception ex)
            {
                // The code did not go out: the popup asks for the number again, without the prefix.
                GlobalPhoneNumber = "";
                await OnCancelInterviewCommand();
                // A failure message starting with 500 shows the translated inactive-user text; any
                // other failure shows the generic retry message.
                if (ex.Message.StartsWith("500"))
                {
                    await _dialogService.ShowMessage(T["LOGIN_INACTIVE_USER"], T["lblError"], null, null);
                }
                else
                {
                    await _dialogService.ShowMessage("OTP could not be sent! Please try again!", "OTP Error", "Ok", null, null, null);
                }
            }

        }
        /// <summary>
        /// Navigates to the sync module with a full reload, then closes every open popup.
        /// </summary>
        public async Task OnSyncAsync()
        {
            await base.NavigationService.NavigateToModuleAsync<SyncModule>(Constants.ReloadAll);
            await PopupNavigation.Instance.PopAllAsync(true);
        }
        private async Task ConfirmOTP()
        {
            // If any of the four values is empty, the method stops early with the mismatch message
            // and leaves the typed values in place.
            if (string.IsNullOrEmpty(Value1) || string.IsNullOrEmpty(Value2) || string.IsNullOrEmpty(Value3) || string.IsNullOrEmpty(Value4))
            {
                await _dialogService.ShowMessage("OTP did not match! Please try again!", "OTP Error", "Ok", null, null, null);
                return;
            }
            // The joined string is parsed as an integer below. For example, "0123" becomes 123,
            // which no generated code (1000 to 9998) can equal.
            var otp = Value1 + Value2 + Value3 + Value4;
            // Reads up to 10000 stored OTP records and filters them in memory.
            var storedOtps = await Database.GetRepository<Dorviro.Mobile.Data.Entities.Models.OTP>().GetAllAsync(10000, 0);
            // The code last sent to the number: one sent before a cancel stays pending.
            var otpacitvity = storedOtps.LastOrDefault(c => c.ContactNo == currentPhoneNo && c.OTPStatus == 0);
            // Seconds since the code was generated. It is 0 when no record was found, but every
            // branch that uses it first checks that a record exists.
            int timeDiffinsec = otpacitvity != null ? (int)(DateTime.Now - otpacitvity.OTPGenerateTime).TotalSeconds : 0;
            // A matching code inside the window succeeds. With 120 seconds of validity, a code
            // entered 120 seconds after generation still passes and one entered at 121 seconds
            // does not. The record becomes status 1, which OnConfirmPhoneNo counts against
            // OtpLimit.
            if (otpacitvity != null && int.Parse(otp) == otpacitvity.OTPCode && timeDiffinsec <= otpConfiguration.OtpValidityTime)
            {
                otpacitvity.IsSuccessful = true;
                otpacitvity.OTPStatus = 1;
                // The record is removed and then saved again, so the stored row carries the new
                // status and success flag.
                await Database.GetRepository<Dorviro.Mobile.Data.Entities.Models.OTP>().RemoveAsync(otpacitvity);
                await Database.GetRepository<Dorviro.Mobile.Data.Entities.Models.OTP>().SaveAsync(otpacitvity);
                await PopupNavigation.Instance.PopAllAsync(true);
            }
            else if (otpacitvity != null && timeDiffinsec > otpConfiguration.OtpValidityTime)
            {
                // Past the window the record is marked status 2 whatever code was typed. It then
                // drops out of the pending lookup, so a fresh code has to be sent; the typed
                // values are kept.
                otpacitvity.IsSuccessful = false;
                otpacitvity.OTPStatus = 2;
                await Database.GetRepository<Dorviro.Mobile.Data.Entities.Models.OTP>().RemoveAsync(otpacitvity);
                await Database.GetRepository<Dorviro.Mobile.Data.Entities.Models.OTP>().SaveAsync(otpacitvity);
                await _dialogService.ShowMessage("OTP expired! Please try again!", "OTP Error", "Ok", null, null, null);
            }
            else if (otpacitvity != null)
            {
                // Wrong code inside the window: the record stays at status 0, so the next attempt
                // is checked against the same code.
                Value1 = Value2 = Value3 = Value4 = "";
                await _dialogService.ShowMessage("OTP did not match! Please try again!", "OTP Error", "Ok", null, null, null);
            }
            else
            {
                // No pending record exists for currentPhoneNo; the user sees the same mismatch
                // message.
                Value1 = Value2 = Value3 = Value4 = "";
                await _dialogService.ShowMessage("OTP did not match! Please try again!", "OTP Error", "Ok", null, null, null);
            }
        }
        /// <summary>
        /// Closes every open popup, not only this one.
        /// </summary>
        public async Task OnBackAsync()
        {
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        public async Task OnCloseActivityAsync()
        {
            try
            {
                var informationViewModel = new InformationViewModel(_interviewService, loginService, null, null, null);
                // Only confirming in CloseActivityPopup runs the callback. The callback closes the
                // activity and then returns to the root MainModule page through the interview
                // navigation view model.
                var popup = new CloseActivityPopup()
                {
                    BindingContext = new CloseActivityViewModel(async () =>
                    {
                        // Close the interview.
                        await _interviewService.CloseActivity(true);
                        await _interviewNavigationViewModel.NavigationService.NavigateToModuleAsync<MainModule>(mode: NavigationMode.GoBackToRootPageInStack);
                    }, true, _interviewNavigationViewModel)
                };
                await PopupNavigation.Instance.PushAsync(popup, true);
            }
            catch (Exception ex)
            {
                // An exception while building or pushing the popup stops in an attached debugger
                // and is then logged through DiagnosticService.
                Debugger.Break();
                DiagnosticService.WriteException(ex);
            }
        }
        #endregion

    }
}
