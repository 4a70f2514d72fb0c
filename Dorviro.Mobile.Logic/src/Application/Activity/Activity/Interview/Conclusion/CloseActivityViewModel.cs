/*
 * Drives the popup that closes an interview activity: it shows up to four configurable pick lists
 * and a free-text comment, and writes each answer into the current activity as it changes. The
 * constructor resolves its services, registers change callbacks once, and starts an asynchronous
 * load of the configurable-field settings from the database. Save stamps the activity's end time
 * and hands control to the caller's save callback. Cancel closes every open popup and, when the
 * popup was opened from the OTP flow, reopens the OTP popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CodingSeb.ExpressionEvaluator;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Login.OTP;
using Dorviro.Mobile.Logic.Application.Main.Main;
using Dorviro.Mobile.Logic.Application.Shared.Models;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Conclusion
{
    public class CloseActivityViewModel: BindableViewModel
    {
        /// <summary>
        /// Caller-supplied save step; OnSaveAsync awaits it only after the end time has been
        /// written, so it sees a completed activity.
        /// </summary>
        private Func<Task> _onSave;
        public IDialogService _dialogService;
        private TimeSpan _time;
        /// <summary>
        /// Decides whether cancelling reopens the OTP phone popup after all popups are closed.
        /// </summary>
        private bool FromOTP;
        protected InterviewService _interviewService;
        public ThemeService Theme { get; set; }
        public ITranslationService T { get; set; }
        protected IDatabaseService DatabaseService { get; set; }
        private string _genericQuestionAnswer = string.Empty;
        /// <summary>
        /// Each picker has four members: the chosen entry (_valuePickListN), the visibility flag,
        /// the label and the option list. They map as 1/13 consumer frequency, 2/14 best frequency,
        /// 3/15 cooperate and 4/16 placement, while 17 holds the generic comment flag and label.
        /// </summary>
        private SelectEntry _valuePickList1;
        private bool _selectedConfigurableField13;
        private string _configurableField13;
        private ObservableCollection<SelectEntry> _configurableField13Value;
        private SelectEntry _valuePickList2;
        private bool _selectedConfigurableField14;
        private string _configurableField14;
        private ObservableCollection<SelectEntry> _configurableField14Value;
        private SelectEntry _valuePickList3;
        private bool _selectedConfigurableField15;
        private string _configurableField15;
        private ObservableCollection<SelectEntry> _configurableField15Value;
        private SelectEntry _valuePickList4;
        private bool _selectedConfigurableField16;
        private string _configurableField16;
        private ObservableCollection<SelectEntry> _configurableField16Value;
        private bool _selectedConfigurableField17;
        private string _configurableField17;
        private InterviewNavigationViewModel _interviewNavigationViewModel;
        /// <summary>
        /// Set at the end of Initialize so a second call does not register the same callbacks
        /// again.
        /// </summary>
        private bool _initialized;
        public List<string> CountryCodes { get; set; }
        public CloseActivityViewModel(Func<Task> onSave, bool fromOTP, InterviewNavigationViewModel interviewNavigationViewModel)
        {
            Theme = DependencyResolver.Current.Get<ThemeService>();
            T = DependencyResolver.Current.Get<ITranslationService>();
            // Sets the translation scope before anything reads T, including the invalid-end-time
            // message in OnSaveAsync.
            T.Initialize("CloseActivityPopup");
            _interviewService = DependencyResolver.Current.Get<InterviewService>();
            _interviewNavigationViewModel = interviewNavigationViewModel;
            _dialogService = DependencyResolver.Current.Get<IDialogService>();
            DatabaseService = DependencyResolver.Current.Get<IDatabaseService>();
            // Starts as the current wall-clock time of day; OnSaveAsync does not read it and takes
            // the end time from the clock instead.
            Time = DateTimeOffset.Now.TimeOfDay;
            _onSave = onSave;
            FromOTP = fromOTP;
            Initialize();
            // The returned task is not awaited, so the constructor returns before the pickers are
            // filled; they appear later when the main-thread assignments raise property changes.
            InitializeConfigurationFields();
        }

        /// <summary>
        /// Passes RegisterChange one callback for each of the five answer properties. Each callback
        /// copies the new answer into the matching field of the interview service's current
        /// activity. A cleared picker writes null, and nothing is written while there is no current
        /// activity.
        /// </summary>
        public void Initialize()
        {
            if (_initialized) return;
            RegisterChange(nameof(ConsumerFrequencySelected), async () =>
            {
                if (this._interviewService.CurrentActivity != null)
                {
                    _interviewService.CurrentActivity.ValuesConsumerFrequencyAnswer = ConsumerFrequencySelected?.Value; 
                }
                // Completes synchronously; it only gives the async lambda something to await.
                await Task.FromResult(0);
            });
            RegisterChange(nameof(BestFrequencySelected), async () =>
            {
                if (this._interviewService.CurrentActivity != null)
                {
                    _interviewService.CurrentActivity.ValuesBestFrequencyAnswer = BestFrequencySelected?.Value; 
                }
                await Task.FromResult(0);
            });
            RegisterChange(nameof(CooperateSelected), async () =>
            {
                if (this._interviewService.CurrentActivity != null)
                {
                    _interviewService.CurrentActivity.ValuesCooperateAnswer = CooperateSelected?.Value; 
                }
                await Task.FromResult(0);
            });
            RegisterChange(nameof(PlacementSelected), async () =>
            {
                if (this._interviewService.CurrentActivity != null)
                {
                    _interviewService.CurrentActivity.ValuesPlacementAnswer = PlacementSelected?.Value; 
                }
                await Task.FromResult(0);
            });
            RegisterChange(nameof(GenericQuestionAnswer), async () =>
            {
                if (this._interviewService.CurrentActivity != null)
                {
                    _interviewService.CurrentActivity.GenericQuestionAnswer = GenericQuestionAnswer;
                }
                await Task.FromResult(0);
            });
            _initialized = true;
        }
        
        public TimeSpan Time
        {
            get => _time;
            set
            {
                _time = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Both command properties build a new command object on every read rather than caching
        /// one.
        /// </summary>
        public ICommand SaveCommand => new AsyncRelayCommand(OnSaveAsync);
        public ICommand CancelCommand => new AsyncRelayCommand(OnCancelAsync);

        /// <summary>
        /// Accepts a start time that is earlier than one minute after now. With now at 10:00, a
        /// start of 10:00:30 passes because 10:00:30 &lt; 10:01, while a start of 10:02 shows the
        /// invalid-end-time message. A missing current activity also takes the message branch.
        /// </summary>
        public async Task OnSaveAsync()
        {
            var currentTime = DateTimeOffset.Now;
            if (this._interviewService.CurrentActivity != null && this._interviewService.CurrentActivity.StartTimeActivity < currentTime.AddMinutes(1))
            {
                this._interviewService.CurrentActivity.EndTimeActivity = currentTime;
                await _onSave();
                // Popups are closed only after the save callback finishes, so a save that throws
                // leaves the popup open.
                if (PopupNavigation.Instance.PopupStack.Any())
                {
                    await PopupNavigation.Instance.PopAllAsync();
                }
            }
            else
            {
                await _dialogService.ShowMessage(T["msgInvalidEndTime"], "");
            } 
        }

        /// <summary>
        /// Closes popups before pushing the OTP popup, so the new popup ends up alone on the stack.
        /// </summary>
        public async Task OnCancelAsync()
        {
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                await PopupNavigation.Instance.PopAllAsync();
            }

            if (FromOTP)
            {
                var phone = new OTPPopup()
                {
                    BindingContext = new OTPViewModel(_interviewNavigationViewModel, null, null, CountryCodes)
                };
                await PopupNavigation.Instance.PushAsync(phone);
            }
        }


        
        /// <summary>
        /// Its name is registered in Initialize, so a new selection is copied into
        /// ValuesConsumerFrequencyAnswer when a current activity exists.
        /// </summary>
        public SelectEntry ConsumerFrequencySelected
        {
            get => _valuePickList1;
            set
            {
                _valuePickList1 = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Filled from the configuration row's flag, and false when no row exists.
        /// </summary>
        public bool SelectedConsumerFrequency
        {
            get => _selectedConfigurableField13;
            set
            {
                _selectedConfigurableField13 = value;
                OnPropertyChanged();
            }
        }
        public string LabelConsumerFrequency
        {
            get => _configurableField13;
            set
            {
                _configurableField13 = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<SelectEntry> ConsumerFrequencyValues
        {
            get => _configurableField13Value;
            set
            {
                _configurableField13Value = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Registered in Initialize; a new selection is stored as ValuesBestFrequencyAnswer.
        /// </summary>
        public SelectEntry BestFrequencySelected
        {
            get => _valuePickList2;
            set
            {
                _valuePickList2 = value;
                OnPropertyChanged();
            }
        }
        public bool SelectedBestFrequency
        {
            get => _selectedConfigurableField14;
            set
            {
                _selectedConfigurableField14 = value;
                OnPropertyChanged();
            }
        }
        public string LabelBestFrequency
        {
            get => _configurableField14;
            set
            {
                _configurableField14 = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<SelectEntry> BestFrequencyValues           
        {
            get => _configurableField14Value;
            set
            {
                _configurableField14Value = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Registered in Initialize; a new selection is stored as ValuesCooperateAnswer.
        /// </summary>
        public SelectEntry CooperateSelected
        {
            get => _valuePickList3;
            set
            {
                _valuePickList3 = value;
                OnPropertyChanged();
            }
        }
        public bool SelectedCooperate
        {
            get => _selectedConfigurableField15;
            set
            {
                _selectedConfigurableField15 = value;
                OnPropertyChanged();
            }
        }
        public string LabelCooperate
        {
            get => _configurableField15;
            set
            {
                _configurableField15 = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<SelectEntry> CooperateValues           
        {
            get => _configurableField15Value;
            set
            {
                _configurableField15Value = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Registered in Initialize; a new selection is stored as ValuesPlacementAnswer.
        /// </summary>
        public SelectEntry PlacementSelected
        {
            get => _valuePickList4;
            set
            {
                _valuePickList4 = value;
                OnPropertyChanged();
            }
        }
        public bool SelectedPlacement
        {
            get => _selectedConfigurableField16;
            set
            {
                _selectedConfigurableField16 = value;
                OnPropertyChanged();
            }
        }
        public string LabelPlacement
        {
            get => _configurableField16;
            set
            {
                _configurableField16 = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<SelectEntry> PlacementValues           
        {
            get => _configurableField16Value;
            set
            {
                _configurableField16Value = value;
                OnPropertyChanged();
            }
        }
        public bool SelectedGenericComment
        {
            get => _selectedConfigurableField17;
            set
            {
                _selectedConfigurableField17 = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Loaded from the configuration's GenericComment field rather than a field named after the
        /// label.
        /// </summary>
        public string LabelGenericComment
        {
            get => _configurableField17;
            set
            {
                _configurableField17 = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Registered in Initialize; the text is copied to the current activity's
        /// GenericQuestionAnswer on change.
        /// </summary>
        public string GenericQuestionAnswer
        {
            get => _genericQuestionAnswer;
            set
            {
                _genericQuestionAnswer = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Only the first stored configuration row is used. With no rows, every flag becomes false,
        /// every label null and every option list empty.
        /// </summary>
        private async Task InitializeConfigurationFields()
        {
            var config = await DatabaseService.GetRepository<ConfigurableFields>().GetAllAsync();
            var configurableFields = config.FirstOrDefault();

            // Splits on commas or semicolons, drops blank pieces, then trims. For example, "Daily;
            // Weekly,,  Monthly " gives Daily, Weekly and Monthly. Null values skip the whole
            // chain and become null.
            var valuesCooperate = configurableFields?.ValuesCooperate?.Split(new [] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(o => !string.IsNullOrWhiteSpace(o))
                .Select(o => o.Trim());
            var valuesPlacement = configurableFields?.ValuesPlacement?.Split(new [] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(o => !string.IsNullOrWhiteSpace(o))
                .Select(o => o.Trim());
            var valuesBestFreq = configurableFields?.ValuesBestFrequency?.Split(new [] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(o => !string.IsNullOrWhiteSpace(o))
                .Select(o => o.Trim());
            var valuesConsumerFreq = configurableFields?.ValuesConsumerFrequency?.Split(new [] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(o => !string.IsNullOrWhiteSpace(o))
                .Select(o => o.Trim());
            // These queries are deferred, so splitting actually runs here on the main thread,
            // where the bound properties and their change notifications must be set.
            Device.BeginInvokeOnMainThread(() =>
            {
                SelectedConsumerFrequency = (configurableFields?.SelectedConsumerFrequency ?? false);
                LabelConsumerFrequency = (configurableFields?.LabelConsumerFrequency);
                // Each option uses the same trimmed string as its display text and its stored
                // value, so the answers written to the activity are those strings.
                ConsumerFrequencyValues = new ObservableCollection<SelectEntry>(valuesConsumerFreq?.Select(o => new SelectEntry
                {
                    Text = o,
                    Value = o
                }) ?? new SelectEntry[0]);
                SelectedBestFrequency = (configurableFields?.SelectedBestFrequency ?? false);
                LabelBestFrequency = (configurableFields?.LabelBestFrequency);
                BestFrequencyValues = new ObservableCollection<SelectEntry>(valuesBestFreq?.Select(o => new SelectEntry
                {
                    Text = o,
                    Value = o
                }) ?? new SelectEntry[0]);
                SelectedCooperate = (configurableFields?.SelectedCooperate ?? false);
                LabelCooperate = (configurableFields?.LabelCooperate);
                CooperateValues = new ObservableCollection<SelectEntry>(valuesCooperate?.Select(o => new SelectEntry
                {
                    Text = o,
                    Value = o
                }) ?? new SelectEntry[0]);
                SelectedPlacement = (configurableFields?.SelectedPlacement ?? false);
                LabelPlacement = (configurableFields?.LabelPlacement);
                PlacementValues = new ObservableCollection<SelectEntry>(valuesPlacement?.Select(o => new SelectEntry
                {
                    Text = o,
                    Value = o
                }) ?? new SelectEntry[0]);
                SelectedGenericComment = (configurableFields?.SelectedGenericComment ?? false);
                LabelGenericComment = (configurableFields?.GenericComment);
            });
        }
    }
}
