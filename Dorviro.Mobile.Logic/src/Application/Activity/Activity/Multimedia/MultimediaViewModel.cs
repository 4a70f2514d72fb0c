/*
 * Builds the multimedia screen's three lists of games, videos and augmented-reality items as
 * ImageEntry collections for the view. InitializeAsync loads translations once per instance, keyed
 * by the class's ScreenKey attribute. OnNavigatedAsync reloads every Content and Game row from the
 * database on each navigation and replaces all three collections. Each entry carries an async
 * callback that opens an installed app, opens an install link, or pushes a modal web or video
 * player page.
 */
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Video;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Web;
using Dorviro.Mobile.Logic.Application.Shared.Models;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Multimedia
{
    /// <summary>
    /// InitializeAsync reads this key through reflection and passes it to the translation
    /// initialization.
    /// </summary>
    [ScreenKey("OtherMultimediaContent")]
    public class MultimediaViewModel: ThemableViewModel
    {
        #region Attributes
        protected InterviewService Interview { get; set; }
        private readonly IPackageManager _packageManager;
        private readonly IDialogService _dialogService;
        private readonly IDatabaseService _databaseService;

        private ObservableCollection<ImageEntry> _games;
        public ObservableCollection<ImageEntry> Games
        {
            get => _games;
            set { _games = value; OnPropertyChanged(nameof(Games)); }
        }

        private ObservableCollection<ImageEntry> _videos;
        public ObservableCollection<ImageEntry> Videos
        {
            get => _videos;
            set { _videos = value; OnPropertyChanged(nameof(Videos)); }
        }

        private ObservableCollection<ImageEntry> _augmentedReality;
        public ObservableCollection<ImageEntry> AugmentedReality
        {
            get => _augmentedReality;
            set { _augmentedReality = value; OnPropertyChanged(nameof(AugmentedReality)); }
        }

        /// <summary>
        /// Set only after translation initialization completes, so a call that throws leaves it
        /// false and the next call retries.
        /// </summary>
        private bool _initialized;
        #endregion

        #region Helper Properties

        /// <summary>
        /// A new command instance is created on every read of the property, and it can always
        /// execute.
        /// </summary>
        public ICommand BackCommand => new AsyncRelayCommand(OnBackAsync, () => true, this);
        #endregion
        #region Constructor

        public MultimediaViewModel(
            IDialogService dialogServcice,
            InterviewService interviewService,
            IPackageManager packageManager,
            IDatabaseService databaseService
           )
        {
            _dialogService = dialogServcice;
            Interview = interviewService;
            _packageManager = packageManager;
            _databaseService = databaseService;
        }

        #endregion
        #region Lifecycle
        public override async Task InitializeAsync()
        {
            if(_initialized)
            {
                return;
            }

            T = DependencyResolver.Current.Get<ITranslationService>();

            // Without a ScreenKey attribute, GetCustomAttribute returns null and reading ScreenKey
            // throws.
            await T.Initialize(GetType().GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>().ScreenKey);

            _initialized = true;
        }

        public override async Task OnNavigatedAsync(object parameter)
        {
            // Content is materialized once into a list because it is searched for every game's
            // icon and filtered twice more below.
            var pageContents = await _databaseService.GetRepository<Content>().GetAllAsync();

            var content = pageContents.ToList();
            var pageGames = await _databaseService.GetRepository<Game>().GetAllAsync();

            // A game is kept if its Kind is Both, or Ios on iOS, or Android on Android; on any
            // other platform every game is kept. The ObservableCollection constructor enumerates
            // at once, so a game whose IconId matches no Content row makes First throw here.
            Games = new ObservableCollection<ImageEntry>
                (pageGames.Where(g=> g.Kind == (int)GameKind.Both || (Device.RuntimePlatform == Device.iOS ? g.Kind == (int)GameKind.Ios : Device.RuntimePlatform == Device.Android ? g.Kind == (int)GameKind.Android : true)).Select(o =>
                new ImageEntry(content.First(x => x.Id == o.IconId).Url, o.Name, o.Id, async id =>
                {
                    // For native games, LaunchUri is checked for an installed app. If no app is
                    // installed, a non-blank InstallUri is opened; otherwise nothing happens.
                    if(o.Kind == (int)GameKind.Android || o.Kind == (int) GameKind.Ios)
                    {
                        var isInstalled = await _packageManager.CheckAppInstalled(o.LaunchUri);
                        if (!isInstalled)
                        {
                            if (!String.IsNullOrWhiteSpace(o.InstallUri))
                            {
                                await Launcher.OpenAsync(new Uri(o.InstallUri));
                            }
                        }
                        else
                        {
                            // Records whether OpenApp threw. Any exception is swallowed, and if
                            // InstallUri is blank the failure is silent. A malformed InstallUri
                            // makes the Uri constructor throw inside the callback.
                            var errorOpenning = 0;
                            try
                            {
                                await _packageManager.OpenApp(o.LaunchUri);
                            }
                            catch
                            {
                                errorOpenning = 1;
                            }
                            if (errorOpenning == 1 && !string.IsNullOrWhiteSpace(o.InstallUri))
                            {
                                await Launcher.OpenAsync(new Uri(o.InstallUri));
                            }
                        }
                    }
                    else if(o.Kind == (int)GameKind.Web)
                    {
                        // Web games pass LaunchUri as the navigation parameter of a modal
                        // WebPlayerPage.
                        await NavigationService.NavigateToAsync<WebPlayerPage>(o.LaunchUri, NavigationMode.Modal);
                    }
                })));

            // Entries are selected by CategoryId and all share one bundled icon, whose path is
            // prefixed with Resources/ on iOS. Tapping one opens the content Url in a modal
            // VideoPlayerPage.
            Videos = new ObservableCollection<ImageEntry>(content.Where(o => o.CategoryId == 13)
                .Select(o => new ImageEntry(Device.RuntimePlatform == Device.iOS ? "Resources/video.png" : "video.png", o.Name, o.Id, async id =>
                {
                    await NavigationService.NavigateToAsync<VideoPlayerPage>(o.Url, NavigationMode.Modal);
                })));
            // Uses the same icon as the videos, but the content Url opens in a modal
            // WebPlayerPage.
            AugmentedReality = new ObservableCollection<ImageEntry>(content.Where(o => o.CategoryId == 18)
                .Select(o => new ImageEntry(Device.RuntimePlatform == Device.iOS ? "Resources/video.png" : "video.png", o.Name, o.Id, async id =>
                {
                    await NavigationService.NavigateToAsync<WebPlayerPage>(o.Url, NavigationMode.Modal);
                })));
        }
        #endregion
        #region Command
        /// <summary>
        /// Does nothing when there is no page to return to, so the command never fails on the root
        /// page.
        /// </summary>
        public async Task OnBackAsync()
        {
            if (NavigationService.CanGoBack)
                await NavigationService.GoBackAsync();
        }

        #endregion
    }

}
