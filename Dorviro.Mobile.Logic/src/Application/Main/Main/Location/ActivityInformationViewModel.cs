/*
 * Gathers the activity details of an interview: date, start and end time, activity type,
 * distribution channel and GPS position. Initialize resolves the services through MainViewModel
 * and registers change handlers that copy the selected activity type, channel, date and start time
 * into the shared InterviewService. Initialize has to run before OnNavigated, because OnNavigated
 * reads Interview and DatabaseService, which only Initialize sets. OnNavigated reads the location
 * when the ambassador flag is on and zeroes it otherwise. It then reloads the channels and the
 * activity types that are active today.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Extensions;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Login;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Main.Main.Location
{
	public class ActivityInformationViewModel : ThemableViewModel
	{
		private readonly ILocationService _locationService;
		private readonly IDialogService _dialogService;
		private ObservableCollection<DistributionChannels> _distributionChannels = new ObservableCollection<DistributionChannels>();
		private DateTimeOffset _dateSelected = DateTimeOffset.Now;
		/// <summary>
		/// Start and end time both default to the moment the view model is built, so they are equal
		/// until the user changes one.
		/// </summary>
		private TimeSpan _startTime = DateTimeOffset.Now.TimeOfDay;
		private TimeSpan _endTime = DateTimeOffset.Now.TimeOfDay;
		/// <summary>
		/// Coordinates are kept as invariant-culture strings and parsed back to double in
		/// LoadGpsLocation, so "0" has to stay parseable.
		/// </summary>
		private string _latitude = "0";
		private string _longitude = "0";
		private bool _useDefaultDistributionChannel;
		private DistributionChannels _selectedDistributionChannel;

		private ObservableCollection<ActivityType> _activityTypeToShow = new ObservableCollection<ActivityType>();
		private bool _blockActivityDate;
		private ActivityType _activityTypeSelected;
		private bool _initialized;
		private System.Threading.CancellationTokenSource cts;

		protected MainViewModel MainViewModel { get; set; }
		protected IDatabaseService DatabaseService { get; set; }

		public bool UseDefaultDistributionChannel
		{
			get
			{
				return _useDefaultDistributionChannel;
			}

			set
			{
				// Setting the same value again raises no PropertyChanged.
				if (value == _useDefaultDistributionChannel)
				{
					return;
				}

				_useDefaultDistributionChannel = value;
				OnPropertyChanged();
			}
		}

		public DistributionChannels SelectedDistributionChannel
		{
			get
			{
				return _selectedDistributionChannel;
			}
			set
			{
				_selectedDistributionChannel = value;
				OnPropertyChanged();

			}
		}
		public ObservableCollection<DistributionChannels> DistributionChannelList
		{
			get
			{
				return _distributionChannels;
			}
			set
			{
				_distributionChannels = value;
				OnPropertyChanged();
			}
		}
		protected InterviewService Interview { get; set; }
		public DateTimeOffset DateSelected
		{
			get
			{
				return _dateSelected;
			}
			set
			{
				// A future day is dropped, but PropertyChanged is still raised. With today on the
				// 10th, picking the 11th leaves _dateSelected unchanged.
				if (value.Date <= DateTimeOffset.Now.Date)
				{
					_dateSelected = value;
				}

				OnPropertyChanged();
			}
		}

		public TimeSpan StartTime
		{
			get
			{
				return _startTime;
			}
			set
			{
				_startTime = value;
				OnPropertyChanged();
			}
		}

		public TimeSpan EndTime
		{
			get
			{
				return _endTime;
			}
			set
			{
				_endTime = value;
				OnPropertyChanged();
			}
		}

		public bool BlockActivityDate
		{
			get
			{
				return _blockActivityDate;
			}
			set
			{
				_blockActivityDate = value;
				OnPropertyChanged();
			}
		}

		public string Latitude
		{
			get
			{
				return _latitude;
			}
			set
			{
				_latitude = value;
				OnPropertyChanged();
			}
		}
		public string Longitude
		{
			get
			{
				return _longitude;
			}
			set
			{
				_longitude = value;
				OnPropertyChanged();
			}
		}

		[Required(ErrorMessage = "Select an Activity")]
		public ActivityType ActivityTypeSelected
		{
			get
			{
				return _activityTypeSelected;
			}
			set
			{
				_activityTypeSelected = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<ActivityType> ActivitiesToShow
		{
			get
			{
				return _activityTypeToShow;
			}
			set
			{
				_activityTypeToShow = value;
				OnPropertyChanged();
			}
		}

		public ActivityInformationViewModel(MainViewModel mainViewModel, ILocationService locationService, IDialogService dialogService)
		{
			MainViewModel = mainViewModel;
			_locationService = locationService;
			_dialogService = dialogService;
		}

		public async Task Initialize()
		{
			// Makes repeat calls a no-op, so each handler is registered only once.
			if (_initialized)
			{
				return;
			}

			DatabaseService = MainViewModel.DependencyService.Get<IDatabaseService>();
			Theme = MainViewModel.DependencyService.Get<ThemeService>();
			Interview = MainViewModel.DependencyService.Get<InterviewService>();
			T = MainViewModel.T;
			BlockActivityDate = App.Configuration.BlockActivityDate;
			// The flag is read once here and captured by the handler below, so later configuration
			// changes are not seen.
			var plannedRoute = App.Configuration.PlannedRouteFlag;
			RegisterChange(nameof(ActivityTypeSelected), () =>
			{
				if (Interview != null)
				{
					Interview.CurrentActivityType = ActivityTypeSelected;
					// The chained assignment sets the property and the local at once. A null
					// activity gives false.
					var value = UseDefaultDistributionChannel = ActivityTypeSelected?.UseDefaultDistributionChannel ?? false;
					if (value)
					{
						// This is null when the default id is not in DistributionChannelList, for
						// example before InitializeActivity has filled it.
						SelectedDistributionChannel = DistributionChannelList.FirstOrDefault(d => d.Id == ActivityTypeSelected.DefaultDistributionChannelId);
					}

					// Shown only when an activity is chosen, the configuration flag is set and
					// that activity has RelevantRouteFlag.
					MainViewModel.PlannedRouteViewVisible = ActivityTypeSelected != null && plannedRoute && ActivityTypeSelected.RelevantRouteFlag;
				}

				// The handlers are synchronous, so they return an already completed task.
				return Task.FromResult(0);
			});

			RegisterChange(nameof(SelectedDistributionChannel), () =>
			{
				if (Interview != null)
				{
					Interview.DistributionChannelName = SelectedDistributionChannel;
				}

				return Task.FromResult(0);
			});
			RegisterChange(nameof(DateSelected), () =>
			{
				// Unlike the handlers above, this and the next handler do not check Interview for
				// null. Only the day is kept: the activity adds the start time to it.
				Interview.DateActivity = DateSelected.Date;
				return Task.FromResult(0);
			});
			RegisterChange(nameof(StartTime), () =>
			{
				Interview.StartTime = StartTime;
				return Task.FromResult(0);
			});

			_initialized = true;
		}

		private async Task LoadGpsLocation()
		{
			var FeatureNotEnabledError = false;

			try
			{
				// The cached position is tried first. A fresh high-accuracy fix with a 10-second
				// timeout is requested only when no position is cached.
				var requestLocation = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
				if (requestLocation == null)
				{
					var request = new Xamarin.Essentials.GeolocationRequest(Xamarin.Essentials.GeolocationAccuracy.High, TimeSpan.FromSeconds(10));
					cts = new System.Threading.CancellationTokenSource();
					requestLocation = await Xamarin.Essentials.Geolocation.GetLocationAsync(request, cts.Token);
				}

				if (requestLocation != null)
				{
					Latitude = requestLocation.Latitude.ToString(CultureInfo.InvariantCulture);
					Longitude = requestLocation.Longitude.ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					// No fix at all is not an error. Zeros are stored and later parsed to 0.0
					// below.
					this.Latitude = "0";
					this.Longitude = "0";
				}

			}
			catch
			{
				// Any exception, including a denied permission or disabled GPS, is routed to the
				// error branch below.
				FeatureNotEnabledError = true;
			}

			if (FeatureNotEnabledError)
			{
				this.Latitude = "0";
				this.Longitude = "0";
				Interview.Latitude = 0.0;
				Interview.Longitude = 0.0;
				// The user is told why and sent to the login module instead of going on with the
				// activity.
				await _dialogService.ShowMessage("Location services are not enabled or you are not authorized. You need to review application permissions or enable GPS", "Error");
				await MainViewModel.NavigationService.NavigateToModuleAsync<LoginModule>();
			}
			else
			{
				// This parses the strings written above with the same invariant culture, so "12.5"
				// round-trips to 12.5 whatever the device locale.
				Interview.Latitude = double.Parse(this.Latitude, CultureInfo.InvariantCulture);
				Interview.Longitude = double.Parse(this.Longitude, CultureInfo.InvariantCulture);
			}

		}

		public async Task OnNavigated(object parameter)
		{
			// Location is taken only for ambassadors. All other interviews get 0,0 coordinates.
			if (App.Configuration.AmbassadorFlag)
			{
				await LoadGpsLocation();
			}
			else
			{
				Interview.Latitude = 0.0;
				Interview.Longitude = 0.0;
			}

			// The continuation may leave the UI thread, which is why InitializeActivity marshals
			// its collection updates to the main thread.
			await InitializeActivity().ConfigureAwait(false);
		}

		private async Task InitializeActivity()
		{
			var now = DateTimeOffset.Now.Date;
			var distribuitionchannels = await DatabaseService.GetRepository<DistributionChannels>().GetAllAsync();
			var activityTypes = await DatabaseService.GetRepository<ActivityType>().GetAllAsync();
			// Only dates are compared. An activity with EndDate today at 08:00 stays active all
			// day, and missing bounds count as open.
			var activeActivityTypes = activityTypes.Where(o => (!o.StartDate.HasValue || o.StartDate.Value.Date <= now) && (!o.EndDate.HasValue || o.EndDate.Value.Date >= now));

			Device.BeginInvokeOnMainThread(() =>
			{
				// The bound collections are cleared and refilled in place rather than replaced.
				// Both selections are reset, so the user chooses again after each navigation.
				DistributionChannelList.Clear();
				DistributionChannelList.AddRange(distribuitionchannels);
				SelectedDistributionChannel = null;

				ActivitiesToShow.Clear();
				// Activities are listed alphabetically by name.
				ActivitiesToShow.AddRange(activeActivityTypes.OrderBy(o => o.Name));
				ActivityTypeSelected = null;
			});
		}
	}
}
