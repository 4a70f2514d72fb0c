using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Application.ViewModels;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Syncfusion.SfRotator.XForms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.ImageGallery
{
    /// <summary>
    /// Shows the pictures in the image gallery folder of the displayed product's sub-brand.
    /// </summary>
    [ScreenKey("ImageGallery")]
    public class ProductImageGalleryViewModel : BindableViewModel, INavigableViewModel
    {
        private readonly IFileSystem _fileSystem;
        private ITranslationService _t;
        private ObservableCollection<SfRotatorItem> _imagesFiles;
        private bool _isLegacyControlsVisible = true;

        public ProductImageGalleryViewModel(InterviewProductViewModel interviewProduct, IFileSystem fileSystem, ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, InterviewService interviewService)
            : this(fileSystem, themeService, dialogServcice, databaseService, interviewService)
        {
            InterviewProduct = interviewProduct;
            IsLegacyControlsVisible = true;
        }

        /// <summary>
        /// Built inside the interview, where the page's own buttons replace the legacy ones.
        /// </summary>
        public ProductImageGalleryViewModel(IFileSystem fileSystem, ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, InterviewService interviewService)
        {
            T = DependencyResolver.Current.Get<ITranslationService>();
            T.Initialize(GetType().GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>().ScreenKey);
            Database = databaseService;
            Interview = interviewService;
            _fileSystem = fileSystem;
            IsLegacyControlsVisible = false;
        }

        protected InterviewService Interview { get; set; }
        protected IDatabaseService Database { get; set; }
        protected InterviewProductViewModel InterviewProduct { get; set; }

        public ITranslationService T { get => _t; protected set { _t = value; OnPropertyChanged(nameof(T)); } }
        public ObservableCollection<SfRotatorItem> ImagesFiles { get => _imagesFiles; set { _imagesFiles = value; OnPropertyChanged(nameof(ImagesFiles)); } }
        public bool IsLegacyControlsVisible { get => _isLegacyControlsVisible; set { _isLegacyControlsVisible = value; OnPropertyChanged(nameof(IsLegacyControlsVisible)); } }

        public ICommand BackCommand => InterviewProduct?.BackCommand;
        public ICommand CancelInterviewCommand => InterviewProduct?.CancelInterviewCommand;
        public ICommand ContinueCommand => InterviewProduct?.ContinueCommand;

        /// <summary>
        /// Reloads on every visit. The gallery content's Url is a folder; its files are shown in
        /// name order, one rotator item each (the page binds their Image). With no sub-brand or no
        /// gallery content the list is emptied.
        /// </summary>
        public async Task OnNavigatedAsync(object parameter)
        {
            var contentId = Interview.DisplayedSubBrand?.ContentImageGalleryId;
            var content = contentId == null ? null : (await Database.GetRepository<Content>().GetAllAsync(10000, 0, o => o.Id == contentId.Value)).FirstOrDefault();
            ImagesFiles = content == null
                ? new ObservableCollection<SfRotatorItem>()
                : new ObservableCollection<SfRotatorItem>(_fileSystem.GetFilesInDirectory(content.Url).OrderBy(f => f).Select(f => new SfRotatorItem { Image = f }));
        }
    }
}
