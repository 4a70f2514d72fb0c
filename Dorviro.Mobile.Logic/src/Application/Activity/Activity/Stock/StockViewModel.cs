/*
 * Drives the stock screen for the interview's current activity. InitializeAsync has to run before
 * navigation, because it sets Database, Interview and the diagnostic service that loading uses,
 * and it loads the screen's translations. Navigating to the screen builds Brands: active flagged
 * brands lead to their sub-brands and products, each product gets a stock row for the activity if
 * it lacks one, and the products are grouped into one ProductLine per sub-brand. Toggles change
 * those row objects in memory; the continue command writes them all in one save, while back
 * navigates without saving.
 */
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Stock.Models;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Repositories;
using Dorviro.Mobile.Storage.Core.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Stock
{
    [ScreenKey("StockAnalysis")]
    public class StockViewModel : ThemableViewModel
    {
        private readonly Dorviro.Mobile.Core.Services.UI.IDialogService _dialogService;
        protected InterviewService Interview { get; set; }
        protected IDatabaseService Database { get; set; }

        /// <summary>
        /// Shared across instances and only decremented; before seeding it is moved below every
        /// stored stock row's id, so new rows never take the id of a stored one.
        /// </summary>
        private static int IdGenerator;

        public StockViewModel(Dorviro.Mobile.Core.Services.UI.IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        private ObservableCollection<ProductLine> _brands;
        public ObservableCollection<ProductLine> Brands
        {
            get
            {
                return _brands;
            }
            set
            {
                _brands = value;
                this.OnPropertyChanged(nameof(Brands));
            }
        }

        public ICommand BackCommand => new AsyncRelayCommand(OnBackAsync, () => true, this);
        public ICommand ContinueCommand => new AsyncRelayCommand(OnContinueAsync, () => true, this);

        bool _initialized;
        public async Task OnContinueAsync()
        {
            try
            {
                var repository = this.Database.GetRepository<StockAnalysis>();
                // Saves the stock row of every product in every line in one call; these are the
                // objects the toggles changed. If Brands is null after a failed load, the
                // exception reaches the catch below and the error dialog is shown.
                await repository.SaveAsync(this.Brands.SelectMany(o => o.ProductsByBrand).Select(o => o.Stock));

                string message = this.T["lblSaved"];
                // A translation that is empty or equal to its own key is treated as missing and
                // replaced by a fixed English text.
                if (string.IsNullOrEmpty(message) || message.Equals("lblSaved"))
                    message = "Stock saved";

                await _dialogService.ShowMessage(message, "", "Ok", null, null, null);
            }
            catch (Exception ex)
            {
                await _dialogService.ShowMessage(this.T["lblError"], this.T["lblError"]);
            }
        }
        public async Task OnBackAsync()
        {
            // Goes back only when the navigation stack allows it; otherwise the command does
            // nothing.
            if (this.NavigationService.CanGoBack)
                await NavigationService.GoBackAsync();
        }

        public override async Task InitializeAsync()
        {
            // Repeated calls on the same instance return at once, so services and translations are
            // loaded once.
            if (_initialized)
                return;

            this.Interview = DependencyResolver.Current.Get<InterviewService>();
            this.Database = DependencyResolver.Current.Get<IDatabaseService>();
            this.T = DependencyResolver.Current.Get<Core.Services.Common.ITranslationService>();
            this.DiagnosticService = DependencyResolver.Current.Get<Core.Services.Common.IDiagnosticService>();

            // Translations load under the ScreenKey attribute of the runtime type, StockAnalysis
            // for this class.
            await this.T.Initialize(this.GetType().GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>().ScreenKey);

            _initialized = true;
        }

        async Task<ObservableCollection<ProductLine>> GenerateStockList()
        {
            var brandsRepository = Database.GetRepository<Brand>();
            var subBrandsRepository = Database.GetRepository<SubBrand>();
            var stockAnalysisRepository = Database.GetRepository<StockAnalysis>();
            var productsRepository = Database.GetRepository<Product>();
            var contentRepository = Database.GetRepository<Content>();

            try
            {
                // Each query narrows the one before: active flagged brands, then their active
                // sub-brands, then the active flagged products of those sub-brands.
                var brandsOfSolvatia = await brandsRepository.GetAllAsync(10000, 0, c => !c.Inactive && c.IsSOLVATIABrand);
                int[] brandsOfSolvatiaIds = brandsOfSolvatia.Select(d => d.Id).ToArray<int>();
                var subBrandsOfSolvatia = await subBrandsRepository.GetAllAsync(10000, 0, c => !c.Inactive && brandsOfSolvatiaIds.Contains(c.BrandId));
                int[] subBrandsOfSolvatiaIds = subBrandsOfSolvatia.Select(d => d.Id).ToArray<int>();
                var productsOfSolvatia = await productsRepository.GetAllAsync(10000, 0, c => !c.Inactive && subBrandsOfSolvatiaIds.Contains(c.SubBrandId) && c.IsSOLVATIAProduct && !c.Inactive);

                var activityId = Interview.CurrentActivity.Id;
                // Only this activity's rows are loaded; below they are matched to products by
                // ProductId.
                var stockAnalysisList = await stockAnalysisRepository.GetAllAsync(10000, 0, c => c.ActivityId == activityId);
                var stockAnalysis = stockAnalysisList.ToList();

                // Stock rows are seeded for each product this activity has no row for yet, also
                // for a product added after the first seeding.
                var productsWithoutStock = productsOfSolvatia.Where(p => !stockAnalysis.Any(c => c.ProductId == p.Id)).ToList();
                if (productsWithoutStock.Any())
                {
                    // Moves IdGenerator below the lowest stored id of any activity; Append(0)
                    // keeps the result at most 0 when no rows exist. E.g. stored ids 4, -3 and 7
                    // give -3, so new rows get -4, -5 and so on; with none stored the first new id
                    // is -1.
                    IdGenerator = Math.Min(IdGenerator, (await stockAnalysisRepository.GetAllAsync(10000, 0, null)).Select(o => o.Id).Append(0).Min());
                    foreach (var product in productsWithoutStock)
                    {
                        var newStock = new StockAnalysis
                        {
                            ActivityId = Interview.CurrentActivity.Id,
                            OutOfStock = false,
                            Id = --IdGenerator,
                            ProductId = product.Id
                        };
                        // Each new row is saved at once and added to the local list, so the lookup
                        // further down finds a row for every product.
                        await stockAnalysisRepository.SaveAsync(newStock);
                        stockAnalysis.Add(newStock);
                    }
                }

                var brandsToAdd = new ObservableCollection<ProductLine>();
                var i = -1;
                var orderStock = -1;
                var productsWithStock = new List<ProductWithStock>();

                // One line per sub-brand; i numbers the groups in the order they are met and
                // becomes Group. Since products were filtered by these sub-brand ids, the lookup
                // below finds each group's sub-brand, which supplies the line's name and order
                // number.
                foreach (var productsGroup in productsOfSolvatia.GroupBy(c => c.SubBrandId))
                {
                    i++;
                    var brandNameToAdd = string.Empty;
                    var idCurrentSubBrand = -1;

                    if (productsGroup.FirstOrDefault() != null)
                    {
                        idCurrentSubBrand = productsGroup.FirstOrDefault().SubBrandId;
                        var currentSubBrand = subBrandsOfSolvatia.FirstOrDefault(c => c.Id == idCurrentSubBrand);
                        if (currentSubBrand != null)
                        {
                            brandNameToAdd = currentSubBrand.Name;
                            orderStock = currentSubBrand.StockOrderNumber;
                        }
                    }

                    // One list is reused for each group; clearing it is possible because the
                    // ProductLine constructor copies the items.
                    productsWithStock.Clear();

                    // Products within a line follow their own StockOrderNumber.
                    foreach (var currentProduct in productsGroup.OrderBy(c => c.StockOrderNumber))
                    {
                        string imagePath = null;
                        if (currentProduct.ContentStockScreenId.HasValue)
                        {
                            // The image comes from the linked content's Url; when that content is
                            // missing it is logged and the product shows no image.
                            var content = await contentRepository.GetAsync<int>(currentProduct.ContentStockScreenId.Value);

                            if (content != null)
                            {
                                imagePath = content.Url;
                            }
                            else
                            {
                                this.DiagnosticService.WriteLog($"Content with id '{currentProduct.ContentStockScreenId.Value}' not found");
                            }
                        }

                        int currentProductId = currentProduct.Id;
                        var productWithStock = new ProductWithStock
                        {
                            Name = currentProduct.Name,
                            ImagePath = imagePath,
                            Product = currentProduct,
                            Stock = stockAnalysis.Where(c => c.ActivityId == activityId && c.ProductId == currentProductId).FirstOrDefault()
                        };
                        productsWithStock.Add(productWithStock);
                        imagePath = null;
                    }

                    // Every line gets the theme's TitleModalColor.
                    brandsToAdd.Add(new ProductLine(brandNameToAdd, productsWithStock, i, orderStock, Theme.TitleModalColor));
                }

                // Lines are sorted by their sub-brand's StockOrderNumber; e.g. lines with 3, 1 and
                // 2 come out as 1, 2, 3, and OrderBy keeps the order they were met in for equal
                // values.
                return new ObservableCollection<ProductLine>(brandsToAdd.OrderBy(c => c.OrderStock));
            }
            catch (Exception ex)
            {
                this.DiagnosticService.WriteException(ex);
                // On any failure the exception is logged and null is returned, which
                // OnNavigatedAsync assigns to Brands.
                return null;
            }
        }

        public override async Task OnNavigatedAsync(object parameter)
        {

            // GenerateStockList catches its own exceptions, so IsBusy is cleared after a failed
            // load too.
            this.IsBusy = true;
            await Task.Delay(100);
            this.Brands = await GenerateStockList();
            this.IsBusy = false;
        }
    }
}
