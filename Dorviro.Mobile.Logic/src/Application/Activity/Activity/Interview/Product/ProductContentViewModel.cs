using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Application.ViewModels;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product
{
    /// <summary>
    /// What the product tabs that show a content of the displayed product share: their translations (by the
    /// subclass's screen key), the content lookup, and the legacy buttons, which are shown only when the tab is built
    /// with the product page's view model.
    /// </summary>
    public abstract class ProductContentViewModel : BindableViewModel, INavigableViewModel
    {
        private ITranslationService _t;
        private bool _isLegacyControlsVisible;

        protected ProductContentViewModel(InterviewProductViewModel interviewProduct, IFileSystem fileSystem, IDatabaseService databaseService, InterviewService interviewService)
        {
            T = DependencyResolver.Current.Get<ITranslationService>();
            T.Initialize(GetType().GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>().ScreenKey);
            InterviewProduct = interviewProduct;
            FileSystem = fileSystem;
            Database = databaseService;
            Interview = interviewService;
            IsLegacyControlsVisible = interviewProduct != null;
        }

        protected InterviewService Interview { get; set; }
        protected IDatabaseService Database { get; set; }
        protected IFileSystem FileSystem { get; set; }
        protected InterviewProductViewModel InterviewProduct { get; set; }

        public ITranslationService T { get => _t; protected set { _t = value; OnPropertyChanged(nameof(T)); } }
        public bool IsLegacyControlsVisible { get => _isLegacyControlsVisible; set { _isLegacyControlsVisible = value; OnPropertyChanged(nameof(IsLegacyControlsVisible)); } }

        public ICommand BackCommand => InterviewProduct?.BackCommand;
        public ICommand CancelInterviewCommand => InterviewProduct?.CancelInterviewCommand;
        public ICommand ContinueCommand => InterviewProduct?.ContinueCommand;

        /// <summary>
        /// Reloads on every visit, since the displayed product can change between visits.
        /// </summary>
        public abstract Task OnNavigatedAsync(object parameter);

        /// <summary>
        /// The content with that id; null without an id or without the row.
        /// </summary>
        protected async Task<Content> GetContentAsync(int? contentId)
        {
            return contentId == null ? null : (await Database.GetRepository<Content>().GetAllAsync(10000, 0, o => o.Id == contentId.Value)).FirstOrDefault();
        }
    }
}
