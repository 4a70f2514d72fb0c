/*
 * Drives a screen that steps through the frames of a product's cigarette animation by index. When
 * the screen is navigated to, it finds the displayed product's animation content in the database,
 * lists the image files in that content's directory, sorts them and sets the index range. After
 * that, each change to ImageIndex clamps the value and switches AnimationImagePath to the matching
 * frame. Loading is posted to the main thread, so the bound properties change on that thread, and
 * it is skipped once a load has completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Application.ViewModels;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Shared.Models;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.CigarreteAnimation
{
    [ScreenKey("CigaretteAnimation")]
    public class ProductCigaretteAnimationViewModel : BindableViewModel, INavigableViewModel
    {
        private readonly IFileSystem _fileSystem;
        private readonly IDialogService _dialogService;

        public ProductCigaretteAnimationViewModel(InterviewProductViewModel interviewProduct, IFileSystem fileSystem, ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, InterviewService interviewService)
        {
            this.Theme = themeService;
            this.T = DependencyResolver.Current.Get<ITranslationService>();
            // Scopes the translation service to this screen using the key read from the class
            // attribute, which here is "CigaretteAnimation".
            this.T.Initialize(this.GetType().GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>().ScreenKey);

            _dialogService = dialogServcice;
            this.Database = databaseService;
            this.Interview = interviewService;
            this.InterviewProduct = interviewProduct;

            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Variant without a product view model: InterviewProduct stays null and the legacy
        /// controls are hidden, whereas the other constructor leaves them at their default of
        /// visible.
        /// </summary>
        public ProductCigaretteAnimationViewModel(IFileSystem fileSystem, ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, InterviewService interviewService)
        {
            this.Theme = themeService;
            this.T = DependencyResolver.Current.Get<ITranslationService>();
            this.T.Initialize(this.GetType().GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>().ScreenKey);

            _dialogService = dialogServcice;
            this.Database = databaseService;
            this.Interview = interviewService;

            _fileSystem = fileSystem;
            IsLegacyControlsVisible = false;
        }

        /// <summary>
        /// Built from a resource embedded in this assembly when the view model is created.
        /// </summary>
        public ImageSource DefaultImage { get; set; } = ImageSource.FromResource("Dorviro.Mobile.Logic.Resources.DefaultKeyVisual.png");

        protected InterviewService Interview { get; set; }
        protected IDatabaseService Database { get; set; }

        private ITranslationService _t;
        public ITranslationService T
        {
            get { return _t; }
            protected set
            {
                this._t = value;
                this.OnPropertyChanged(nameof(T));
            }
        }

        protected InterviewProductViewModel InterviewProduct { get; set; }
        protected IDatabaseService DatabaseService { get; set; }

        private ThemeService _theme;
        public ThemeService Theme
        {
            get { return _theme; }
            set
            {
                this._theme = value;
                this.OnPropertyChanged(nameof(Theme));
            }
        }

        /// <summary>
        /// Starts at 1 so the index range is not empty before any frames are loaded.
        /// </summary>
        private int _maximumIndex = 1;

        public int MaximumIndex
        {
            get { return _maximumIndex; }
            set
            {
                this._maximumIndex = value;
                this.OnPropertyChanged(nameof(MaximumIndex));
            }
        }

        private int _value;
        public int Value
        {
            get { return this._value; }
            set
            {
                this._value = value;
                this.OnPropertyChanged(nameof(Value));
            }
        }

        private string _animationImagePath;
        public string AnimationImagePath
        {
            get { return _animationImagePath; }
            set
            {
                this._animationImagePath = value;
                this.OnPropertyChanged(nameof(AnimationImagePath));
            }
        }

        private IList<ImageEntry> _cigaretteAnimationFiles { get; set; }

        private int _imageIndex;
        /// <summary>
        /// Clamps the value into 0..MaximumIndex before storing it. For example, with five frames
        /// MaximumIndex is 4, so setting 7 stores 4 and shows the fifth frame, and setting -2
        /// stores 0. Before frames load the list is null, so only the index changes.
        /// </summary>
        public int ImageIndex
        {
            get { return this._imageIndex; }
            set
            {
                if (value < 0)
                    value = 0;

                if (value > MaximumIndex)
                    value = MaximumIndex;

                _imageIndex = value;

                if (this._cigaretteAnimationFiles != null)
                {
                    // MaximumIndex is the last frame's index (1 for a single frame, which the
                    // slider's range needs); this check leaves the current path unchanged past it.
                    if (_imageIndex < this._cigaretteAnimationFiles.Count)
                    {
                        this.AnimationImagePath = this._cigaretteAnimationFiles[this._imageIndex].Path;
                    }
                }

                this.OnPropertyChanged(nameof(ImageIndex));
            }
        }

        private bool _isLegacyControlsVisible = true;
        public bool IsLegacyControlsVisible 
        { 
            get 
            { 
                return _isLegacyControlsVisible;
            } 
            set 
            {
                _isLegacyControlsVisible = value;
                this.OnPropertyChanged(nameof(IsLegacyControlsVisible));
            } 
        }

        private bool _initialized;
        /// <summary>
        /// Ignores the parameter. The returned task completes once the load has been posted, not
        /// when the frames are set.
        /// </summary>
        public async Task OnNavigatedAsync(object parameter)
        {
            await this.Initialize();
        }

        private async Task Initialize()
        {
            try
            {
                if (!_initialized)
                {
                    // Initialize returns before this callback runs, so the caller cannot await the
                    // frame list.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        // A product without an animation id leaves the screen on its defaults.
                        if (this.Interview.DisplayedProduct == null ||
                            this.Interview.DisplayedProduct.ContentCigaretteAnimationId == null)
                        {
                            return;
                        }

                        // Takes the first Content row whose Id equals the product's animation id.
                        var animationContent = (await this.Database.GetRepository<Content>().GetAllAsync(10000, 0, o => o.Id == this.Interview.DisplayedProduct.ContentCigaretteAnimationId.Value)).FirstOrDefault();
                        if (animationContent == null)
                        {
                            return;
                        }

                        try
                        {
                            // Treats the content's Url as a local directory and wraps each file in
                            // an ImageEntry. Frames are ordered by path in descending order, so
                            // index 0 holds the path that sorts last.
                            var files = _fileSystem.GetFilesInDirectory(animationContent.Url);
                            this._cigaretteAnimationFiles = files.Select(o => new ImageEntry(o))
                                .OrderByDescending(o => o.Path).ToList();
                        }
                        catch (Exception ex)
                        {
                            // A failed directory read breaks into an attached debugger and
                            // abandons the load with no frames set.
                            System.Diagnostics.Debugger.Break();
                            return;
                        }

                        // Can't find files of bundled content?
                        if (this._cigaretteAnimationFiles == null || this._cigaretteAnimationFiles.Count == 0)
                        {
                            return;
                        }

                        // The slider range ends at the last frame. It is set before ImageIndex so
                        // that the clamp uses the new maximum.
                        this.MaximumIndex = Math.Max(this._cigaretteAnimationFiles.Count - 1, 1);
                        this.ImageIndex = 0;
                        // Set only after the frames are shown, so any early return above lets the
                        // next navigation try the load again.
                        _initialized = true;
                    });
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Break();
            }
        }
    }
}
