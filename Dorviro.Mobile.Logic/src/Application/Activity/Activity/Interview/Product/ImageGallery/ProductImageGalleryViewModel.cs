using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Syncfusion.SfRotator.XForms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.ImageGallery
{
    /// <summary>
    /// Shows the pictures in the image gallery folder of the displayed product's sub-brand.
    /// </summary>
    [ScreenKey("ImageGallery")]
    public class ProductImageGalleryViewModel : ProductContentViewModel
    {
        private ObservableCollection<SfRotatorItem> _imagesFiles;

        public ProductImageGalleryViewModel(InterviewProductViewModel interviewProduct, IFileSystem fileSystem, ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, InterviewService interviewService)
            : base(interviewProduct, fileSystem, databaseService, interviewService)
        {
        }

        /// <summary>
        /// Built inside the interview, where the page's own buttons replace the legacy ones.
        /// </summary>
        public ProductImageGalleryViewModel(IFileSystem fileSystem, ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, InterviewService interviewService)
            : base(null, fileSystem, databaseService, interviewService)
        {
        }

        public ObservableCollection<SfRotatorItem> ImagesFiles { get => _imagesFiles; set { _imagesFiles = value; OnPropertyChanged(nameof(ImagesFiles)); } }

        /// <summary>
        /// The gallery content's Url is a folder; its files are shown in name order, one rotator item each (the page
        /// binds their Image). Without that content the list is emptied.
        /// </summary>
        public override async Task OnNavigatedAsync(object parameter)
        {
            var content = await GetContentAsync(Interview.DisplayedSubBrand?.ContentImageGalleryId);
            ImagesFiles = content == null
                ? new ObservableCollection<SfRotatorItem>()
                : new ObservableCollection<SfRotatorItem>(FileSystem.GetFilesInDirectory(content.Url).OrderBy(f => f).Select(f => new SfRotatorItem { Image = f }));
        }
    }
}
