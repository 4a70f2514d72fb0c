using System.Threading.Tasks;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.BrandStory
{
    /// <summary>
    /// Shows the brand story picture of the displayed product.
    /// </summary>
    [ScreenKey("BrandStory")]
    public class ProductBrandStoryViewModel : ProductContentViewModel
    {
        private string _imageFilePath;

        public ProductBrandStoryViewModel(InterviewProductViewModel interviewProduct, IFileSystem fileSystem, ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, InterviewService interviewService)
            : base(interviewProduct, fileSystem, databaseService, interviewService)
        {
        }

        /// <summary>
        /// Built inside the interview, where the page's own buttons replace the legacy ones.
        /// </summary>
        public ProductBrandStoryViewModel(IFileSystem fileSystem, ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, InterviewService interviewService)
            : base(null, fileSystem, databaseService, interviewService)
        {
        }

        public string ImageFilePath { get => _imageFilePath; set { _imageFilePath = value; OnPropertyChanged(nameof(ImageFilePath)); } }

        /// <summary>
        /// Without that content the picture is cleared.
        /// </summary>
        public override async Task OnNavigatedAsync(object parameter)
        {
            ImageFilePath = (await GetContentAsync(Interview.DisplayedProduct?.ContentBrandHistoryId))?.Url;
        }
    }
}
