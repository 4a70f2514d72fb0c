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

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.BrandStory
{
    /// <summary>
    /// Shows the brand story picture of the displayed product.
    /// </summary>
    [ScreenKey("BrandStory")]
    public class ProductBrandStoryViewModel : BindableViewModel, INavigableViewModel
    {
        private ITranslationService _t;
        private string _imageFilePath;
        private bool _isLegacyControlsVisible = true;

        public ProductBrandStoryViewModel(InterviewProductViewModel interviewProduct, IFileSystem fileSystem, ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, InterviewService interviewService)
            : this(fileSystem, themeService, dialogServcice, databaseService, interviewService)
        {
            InterviewProduct = interviewProduct;
            IsLegacyControlsVisible = true;
        }

        /// <summary>
        /// Built inside the interview, where the page's own buttons replace the legacy ones.
        /// </summary>
        public ProductBrandStoryViewModel(IFileSystem fileSystem, ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, InterviewService interviewService)
        {
            T = DependencyResolver.Current.Get<ITranslationService>();
            T.Initialize(GetType().GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>().ScreenKey);
            Database = databaseService;
            Interview = interviewService;
            IsLegacyControlsVisible = false;
        }

        protected InterviewService Interview { get; set; }
        protected IDatabaseService Database { get; set; }
        protected InterviewProductViewModel InterviewProduct { get; set; }

        public ITranslationService T { get => _t; protected set { _t = value; OnPropertyChanged(nameof(T)); } }
        public string ImageFilePath { get => _imageFilePath; set { _imageFilePath = value; OnPropertyChanged(nameof(ImageFilePath)); } }
        public bool IsLegacyControlsVisible { get => _isLegacyControlsVisible; set { _isLegacyControlsVisible = value; OnPropertyChanged(nameof(IsLegacyControlsVisible)); } }

        public ICommand BackCommand => InterviewProduct?.BackCommand;
        public ICommand CancelInterviewCommand => InterviewProduct?.CancelInterviewCommand;
        public ICommand ContinueCommand => InterviewProduct?.ContinueCommand;

        /// <summary>
        /// Reloads on every visit, since the displayed product can change between visits; with no
        /// product or no brand story content the picture is cleared.
        /// </summary>
        public async Task OnNavigatedAsync(object parameter)
        {
            var contentId = Interview.DisplayedProduct?.ContentBrandHistoryId;
            var content = contentId == null ? null : (await Database.GetRepository<Content>().GetAllAsync(10000, 0, o => o.Id == contentId.Value)).FirstOrDefault();
            ImageFilePath = content?.Url;
        }
    }
}
