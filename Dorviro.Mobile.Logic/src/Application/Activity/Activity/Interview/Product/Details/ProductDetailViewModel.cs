/*
 * Backs a product detail screen during an interview: it picks the product to show, fills in its
 * price, label text and media links, and builds a strip of related product pictures that the user
 * can tap to switch products. Navigation calls InitializeProductToShow, which waits for the
 * background Initialize, gets a proposed product from the interview service and assigns it.
 * Assigning InternalProductToShow runs the handler that Initialize registers. That handler
 * resolves the video, 3D model and texture content, then runs InitializeProductDetails and
 * InitializeProductList. The list step gathers in-stock products by sub-brand from the proposal,
 * criteria and alternative products of the switchboard matrix, and orders those groups by the
 * survey's slider value. Results go back through the interview service's DisplayedProduct,
 * DisplayedSubBrand, AllProducts and ProposedProducts, and tapping a picture assigns
 * InternalProductToShow again, which repeats the whole chain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Application.ViewModels;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Details;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Storage.Core.Services;
using Xamarin.Forms;
using DependencyResolver = Dorviro.Mobile.Core.DependencyResolver;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Logic.Application.Shared.Models;
using Dorviro.Mobile.Data.Entities.Models.Base;
using Xamarin.Essentials;
using Dorviro.Mobile.Core.Services.Common;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Details
{
    /// <summary>
    /// Both constructors read this screen key back through reflection to initialize the translation
    /// service, so without the attribute they would throw on the null result.
    /// </summary>
    [ScreenKey("ProductFeatures")]
    public class ProductDetailViewModel : BindableViewModel, INavigableViewModel
    {
        protected InterviewProductViewModel InterviewProduct { get; set; }
        protected Services.InterviewService _interviewService;
        protected IDatabaseService DatabaseService { get; set; }
        private readonly IDialogService _dialogService;
        private ITranslationService _t;
        public Core.Services.UI.INavigationService NavigationService { get; set; }
        public ITranslationService T { get { return _t; } protected set { _t = value; OnPropertyChanged(nameof(T)); } }
        /// <summary>
        /// Stock rows loaded once by Initialize. A product counts as in stock only when a row with
        /// its ProductId exists and is not OutOfStock, so products with no row are left out of
        /// every group built in InitializeProductList.
        /// </summary>
        private IEnumerable<Dorviro.Mobile.Data.Entities.Models.StockAnalysis> _stockAnalisys;
        private bool _initialized;
        /// <summary>
        /// Starts as an already completed task, so with the constructor that never calls
        /// Initialize, awaiting it returns at once.
        /// </summary>
        private Task _initialization = Task.FromResult(0);
        private bool _productListInitialized;
        private bool _create3DModel;
        public bool Create3DModel { get => _create3DModel; set { _create3DModel = value; OnPropertyChanged(nameof(Create3DModel)); } }
        /// <summary>
        /// Fallback picture loaded from an embedded resource of the logic assembly.
        /// </summary>
        public ImageSource DefaultImage { get; set; } = ImageSource.FromResource("Dorviro.Mobile.Logic.Resources.DefaultKeyVisual.png");
        private Services.ThemeService _theme;
        private String _toxicMaterial;
        private string _priceProduct;
        private string _productTitle;
        private Data.Entities.Models.SubBrand subBrandToShow = new SubBrand();
        private Data.Entities.Models.Product _productToShow;
        private string _productStockImage;
        private string _product3dImage;
        private string _product3dModel;
        private string _productVideo;
        private bool _show3D;
        private string _currency;
        private ObservableCollection<ImageEntry> _productsOfTheSameBrand;
        private bool _isLegacyControlsVisible = true;
        public Services.ThemeService Theme { get => _theme; set { _theme = value; OnPropertyChanged(nameof(Theme)); } }
        public string ToxicMaterial { get => _toxicMaterial; set { _toxicMaterial = value; OnPropertyChanged(nameof(ToxicMaterial)); } }
        public string PriceProduct { get => _priceProduct; set { _priceProduct = value; OnPropertyChanged(nameof(PriceProduct)); } }

        public string ProductTitle { get => _productTitle; set { _productTitle = value; OnPropertyChanged(nameof(ProductTitle)); } }
        public Dorviro.Mobile.Data.Entities.Models.Product InternalProductToShow
        {
            get => _productToShow;
            set
            {
                _productToShow = value;
                OnPropertyChanged(nameof(InternalProductToShow));
            }
        }
        public string ProductStockImage { get => _productStockImage; set { _productStockImage = value; OnPropertyChanged(nameof(ProductStockImage)); } }
        public string Product3dImage { get => _product3dImage; set { _product3dImage = value; OnPropertyChanged(nameof(Product3dImage)); } }
        public string Product3dModelUrl { get => _product3dModel; set { _product3dModel = value; OnPropertyChanged(nameof(Product3dModelUrl)); } }
        public string ProductVideo { get => _productVideo; set { _productVideo = value; OnPropertyChanged(nameof(ProductVideo)); } }
        /// <summary>
        /// Computed from ProductVideo, so it raises no change of its own; the change handler raises
        /// it by name once the video URL is settled.
        /// </summary>
        public bool ProductVideoShown => !String.IsNullOrWhiteSpace(ProductVideo);
        public bool Show3d { get => _show3D; set { _show3D = value; OnPropertyChanged(nameof(Show3d)); } }
        public string Currency { get => _currency; set { _currency = value; OnPropertyChanged(nameof(Currency)); } }
        public ObservableCollection<ImageEntry> ProductsOfTheSameBrand
        {
            get => _productsOfTheSameBrand;
            set
            {
                _productsOfTheSameBrand = value;
                OnPropertyChanged(nameof(ProductsOfTheSameBrand));
            }
        }

        /// <summary>
        /// Each read of this property builds a new command object. Its predicate always allows
        /// execution, so OnShowVideoAsync checks for a video itself.
        /// </summary>
        public ICommand ShowVideoCommand => new AsyncRelayCommand(OnShowVideoAsync, () => true, this);
        public bool IsLegacyControlsVisible { get => _isLegacyControlsVisible; set { _isLegacyControlsVisible = value; OnPropertyChanged(nameof(IsLegacyControlsVisible)); } }
        /// <summary>
        /// Used when the caller supplies navigation and the interview product. It leaves
        /// IsLegacyControlsVisible true and does not start Initialize, so it loads no stock data
        /// and registers no change handler.
        /// </summary>
        public ProductDetailViewModel(INavigationService navigationService, InterviewProductViewModel interviewProduct, Services.ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, Services.InterviewService interviewService)
        {
            Theme = themeService;
            NavigationService = navigationService;
            T = DependencyResolver.Current.Get<ITranslationService>();
            T.Initialize(GetType().GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>().ScreenKey);
            _dialogService = dialogServcice;
            DatabaseService = databaseService;
            _interviewService = interviewService;
            InterviewProduct = interviewProduct;
        }
        /// <summary>
        /// This constructor starts Initialize without awaiting it, so the currency, the stock data
        /// and the change handler load in the background; InitializeProductToShow waits for it.
        /// The other constructor never calls Initialize.
        /// </summary>
        public ProductDetailViewModel(Services.ThemeService themeService, IDialogService dialogServcice, IDatabaseService databaseService, Services.InterviewService interviewService)
        {
            Theme = themeService;
            T = DependencyResolver.Current.Get<ITranslationService>();
            T.Initialize(GetType().GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>().ScreenKey);
            _dialogService = dialogServcice;
            DatabaseService = databaseService;
            _interviewService = interviewService;
            // Hides the legacy controls, which stay visible with the other constructor.
            IsLegacyControlsVisible = false;
            _initialization = Initialize();
        }

        /// <summary>
        /// Clears the picture strip, the product and its stock image on the main thread. Setting
        /// the product to null makes the registered handler clear the service's displayed product
        /// and sub-brand.
        /// </summary>
        private void InitializeSurvey(bool surveySaved)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ProductsOfTheSameBrand = null;
                InternalProductToShow = null;
                ProductStockImage = string.Empty;
            });
        }

        /// <summary>
        /// Chooses the product from the interview service's state rather than from the parameter.
        /// </summary>
        public async Task OnNavigatedAsync(object parameter)
        {
            await InitializeProductToShow();
        }

        private async Task Initialize()
        {
            // Without a configuration, Currency stays null and the price text gets an empty
            // prefix: null + " " + "5.20" gives " 5.20".
            var setting = App.Configuration;
            if (setting != null)
            {
                // Takes the first currency whose Id equals the configured CurrencyId; when none
                // matches, Currency keeps its previous value.
                var currency = (await DatabaseService.GetRepository<Currency>().GetAllAsync(10000, 0, c => c.Id == setting.CurrencyId)).FirstOrDefault();
                if (currency != null)
                {
                    Currency = currency.Symbol;
                }
            }

            // Loaded before the handler is registered, so the stock checks in
            // InitializeProductList have data. The whole table is held in memory and searched with
            // FirstOrDefault for each product.
            _stockAnalisys = await DatabaseService.GetRepository<Data.Entities.Models.StockAnalysis>().GetAllAsync();

            // Runs for each new product. It resets the media fields, publishes the product to the
            // interview service, then rebuilds the details and the picture strip.
            RegisterChange(nameof(InternalProductToShow), async () =>
            {
                // Cleared first, so a product without a video, model or texture never keeps the
                // previous product's links.
                ProductVideo = string.Empty;
                Product3dModelUrl = string.Empty;
                Product3dImage = string.Empty;

                // An Id of 0 is treated like no product: the service stops showing a product and
                // sub-brand, and the details and strip are left as they were.
                if (InternalProductToShow == null || InternalProductToShow.Id == 0)
                {
                    _interviewService.DisplayedProduct = null;
                    _interviewService.DisplayedSubBrand = null;
                    return;
                }

                // Each of the three content ids is looked up separately in the Content repository,
                // and only a row that is found sets its URL.
                if (InternalProductToShow.ContentProductVideoId != null)
                {
                    var video = (await DatabaseService.GetRepository<Content>().GetAllAsync(10000, 0, o => o.Id == InternalProductToShow.ContentProductVideoId)).FirstOrDefault();
                    if (video != null)
                    {
                        ProductVideo = video.Url;
                    }
                }

                if (InternalProductToShow.ContentModel3dId != null)
                {
                    var model3d = (await DatabaseService.GetRepository<Content>().GetAllAsync(10000, 0, o => o.Id == InternalProductToShow.ContentModel3dId)).FirstOrDefault();
                    if (model3d != null)
                    {
                        Product3dModelUrl = model3d.Url;
                    }
                }

                if (InternalProductToShow.ContentTextureImageId != null)
                {
                    var texture = (await DatabaseService.GetRepository<Content>().GetAllAsync(10000, 0, o => o.Id == InternalProductToShow.ContentTextureImageId)).FirstOrDefault();
                    if (texture != null)
                    {
                        Product3dImage = texture.Url;
                    }
                }

                // Raised by hand because ProductVideoShown is derived from ProductVideo and has no
                // setter of its own.
                OnPropertyChanged(nameof(ProductVideoShown));

                _interviewService.DisplayedProduct = InternalProductToShow;
                // Looked up by the product's SubBrandId; it is null when no sub-brand row matches.
                _interviewService.DisplayedSubBrand = (await DatabaseService.GetRepository<Data.Entities.Models.SubBrand>().GetAllAsync(10000, 0, o => o.Id == InternalProductToShow.SubBrandId)).FirstOrDefault();

                // Details run first, then the list. Show3d is set only after both finish, from the
                // URLs settled above.
                await InitializeProductDetails();
                await InitializeProductList();
                // 3D is shown only when the platform is not Android, the OS major version is 14 or
                // more, the global Product3dModel.Is3dEnabled flag is set, and both the texture
                // and model URLs are present. For example, an Android device always gets false
                // whatever its content.
                Show3d = Device.RuntimePlatform != Device.Android && DeviceInfo.Version.Major >= 14 && Product3dModel.Is3dEnabled && !string.IsNullOrWhiteSpace(Product3dImage) && !string.IsNullOrWhiteSpace(Product3dModelUrl);

            });

        }

        public async Task InitializeProductToShow()
        {
            // The change handler and the stock data must be there before a product is set.
            await _initialization;

            // When the product shown is already the proposal, nothing is reassigned, so the
            // handler does not run again.
            if (InternalProductToShow != null && InternalProductToShow == _interviewService.ProposedProduct)
                return;

            // The proposal is recomputed when there is none or when it is still the activity
            // type's default product, using all products, the valid switchboard matrix and the
            // loaded stock analysis. Setting the service's proposal calls back here (through the
            // interview's ProductToShow), so it is set only when it changes: finding none again
            // does not call back again and again.
            if (_interviewService.ProposedProduct == null || _interviewService.ProposedProduct == _interviewService.DefaultCurrentActivityTypeProduct)
            {
                var proposedProduct = _interviewService.GetFinalProposedProduct((await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync()), await _interviewService.GetValidSwitchBoardMatrix(), _stockAnalisys);
                if (proposedProduct != _interviewService.ProposedProduct)
                    _interviewService.ProposedProduct = proposedProduct;
            }

            // This assignment runs the registered handler, which loads the media and rebuilds the
            // details and strip for this product.
            InternalProductToShow = _interviewService.ProposedProduct;

            // When there is no proposal or it has Id 0, the activity type's own product is used if
            // it exists and is active. Otherwise the query yields nothing and the product becomes
            // null.
            if (InternalProductToShow == null || InternalProductToShow.Id == 0)
            {
                InternalProductToShow = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync(1000, 0, c => c.Id == _interviewService.CurrentActivityType.ProductId && !c.Inactive)).FirstOrDefault();
            }
        }

        /// <summary>
        /// Fills in the price, title, stock image and the tar, nicotine and carbon monoxide line
        /// for InternalProductToShow. With no product, none of these fields change.
        /// </summary>
        public async Task InitializeProductDetails()
        {
            var sb = new StringBuilder();

            if (InternalProductToShow != null)
            {
                // The currency prefix is added only when there is a price. With Currency "€" and
                // Price "4.50" the text is "€ 4.50"; an empty price gives a single space.
                PriceProduct = (String.IsNullOrEmpty(InternalProductToShow.Price) ? String.Empty : Currency) + " " + InternalProductToShow.Price;
                if (InternalProductToShow.ContentStockScreenId != null)
                {
                    var stockScreen = (await DatabaseService.GetRepository<Content>().GetAllAsync(10000, 0, o => o.Id == InternalProductToShow.ContentStockScreenId)).FirstOrDefault();
                    if (stockScreen != null)
                    {
                        ProductStockImage = stockScreen.Url;
                    }
                }
                ProductTitle = InternalProductToShow.Name;
                // Each amount is added only when it is above zero and its translated label is not
                // blank. For example, Tar 10, Nicotine 0.8 and CarbonMonoxide 10 give "<tar label>
                // 10 mg, <nicotine label> 0.8 mg, <carbon monoxide label> 10 mg".
                if (InternalProductToShow.Tar > 0 && !String.IsNullOrWhiteSpace(T["lblTar"]))
                {
                    sb.Append($"{T["lblTar"]} {InternalProductToShow.Tar} mg, ");
                }

                if (InternalProductToShow.Nicotine > 0 && !String.IsNullOrWhiteSpace(T["lblNicotine"]))
                {
                    sb.Append($"{T["lblNicotine"]} {InternalProductToShow.Nicotine} mg, ");
                }

                if (InternalProductToShow.CarbonMonoxide > 0 && !String.IsNullOrWhiteSpace(T["lblCarbonMonoxide"]))
                {
                    sb.Append($"{T["lblCarbonMonoxide"]} {InternalProductToShow.CarbonMonoxide} mg");
                }

                // An empty builder gives an empty string, so a product with no amounts clears the
                // old text.
                ToxicMaterial = sb.ToString();
            }
        }

        /// <summary>
        /// Builds the picture strip for the current product and the two lists the interview service
        /// keeps. The local products holds the shown product followed by sub-brand groups, and
        /// allProducts ends up as every product not placed in products.
        /// </summary>
        private async Task InitializeProductList()
        {
            var products = new List<Data.Entities.Models.Product>();
            var allProducts = new List<Data.Entities.Models.Product>();
            IEnumerable<Data.Entities.Models.Product> productsSubBrandProposed = null;
            IEnumerable<Data.Entities.Models.Product> AllproductsSubBrand = null;
            IEnumerable<Data.Entities.Models.Product> productsSubBrandCriteria = null;
            IEnumerable<Data.Entities.Models.Product> productsSubBrandAlternative = null;
            var criteriaEqualsToProposed = false;
            // The shown product goes in first, so it leads the strip whenever it passes the later
            // filters.
            products.Add(InternalProductToShow);
            // Matrix rows for the current activity type whose CurrentProductId is the selected
            // product's Id. With no selected product, -1 is compared, which matches only a row
            // stored with -1.
            var switchBoardMatrix = (await DatabaseService.GetRepository<Data.Entities.Models.SwitchBoardMatrix>().GetAllAsync()).Where(c => (c.ActivityTypeId == _interviewService.CurrentActivityType.Id) && c.CurrentProductId == (_interviewService.SelectedProduct?.Id ?? -1));
            // Without a proposal, the product shown (the activity type's own) stands for it here
            // and below.
            var proposedProduct = _interviewService.ProposedProduct ?? InternalProductToShow;
            // Covers the case where no matrix row matched and the product standing for the
            // proposal is the activity type's own: only that product's sub-brand is offered.
            // Example: activity type product 12 in sub-brand 3, no rows, proposal 12 gives the
            // active, in-stock IsSOLVATIAProduct products of sub-brand 3 except the one shown,
            // ordered by Id. A null ProductId sends control to the else branch.
            if (switchBoardMatrix != null && switchBoardMatrix.Count() == 0 && _interviewService.CurrentActivityType.ProductId != null && proposedProduct.Id == _interviewService.CurrentActivityType.ProductId.Value)
            {
                var productToGetTheSubbrand = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync()).FirstOrDefault(c => c.Id == _interviewService.CurrentActivityType.ProductId.Value && !c.Inactive);
                if (productToGetTheSubbrand != null)
                {
                    // Siblings in the same sub-brand that are IsSOLVATIAProduct, active and not
                    // the product already shown.
                    productsSubBrandProposed = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync()).Where(c => c.SubBrandId == productToGetTheSubbrand.SubBrandId && c.IsSOLVATIAProduct && c.Id != InternalProductToShow.Id && !c.Inactive);
                    AllproductsSubBrand = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync());

                    List<Data.Entities.Models.Product> inStockProducts = new List<Data.Entities.Models.Product>();
                    // Stock filter used for every group: a product is kept only when its stock row
                    // exists and is not OutOfStock. Each ElementAt call walks the filtered
                    // sequence from its start.
                    for (int i = 0; i < productsSubBrandProposed.Count(); i++)
                    {
                        if (_stockAnalisys.FirstOrDefault(c => c.ProductId == productsSubBrandProposed.ElementAt(i).Id) != null && !_stockAnalisys.FirstOrDefault(c => c.ProductId == productsSubBrandProposed.ElementAt(i).Id).OutOfStock)
                        {
                            inStockProducts.Add(productsSubBrandProposed.ElementAt(i));
                        }
                    }
                    if(inStockProducts != null)
                    {
                        // Added to products here, and added again by the slider-based appends
                        // below; Distinct in the filtering step drops these repeated objects.
                        productsSubBrandProposed =inStockProducts.OrderBy(c => c.Id);
                        products.AddRange(productsSubBrandProposed);
                    }
                }
            }
            else
            {
                // Otherwise the proposal's sub-brand is the base group. It is ordered by Id before
                // the stock filter, so the filtered list keeps that order.
                productsSubBrandProposed = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync()).Where(c => c.SubBrandId == proposedProduct.SubBrandId && c.IsSOLVATIAProduct && c.Id != InternalProductToShow.Id && !c.Inactive);
                productsSubBrandProposed = productsSubBrandProposed.OrderBy(c => c.Id);

                AllproductsSubBrand = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync());

                List<Data.Entities.Models.Product> inStockProducts = new List<Data.Entities.Models.Product>();
                List<Data.Entities.Models.Product> allProductsCopy = new List<Data.Entities.Models.Product>();
                // Copied into a list so the later removals work on a plain, materialized list.
                for(int i = 0; i < AllproductsSubBrand.Count(); i++)
                {
                    allProductsCopy.Add(AllproductsSubBrand.ElementAt(i));
                }
                for (int i = 0; i < productsSubBrandProposed.Count(); i++)
                {
                    if (_stockAnalisys.FirstOrDefault(c => c.ProductId == productsSubBrandProposed.ElementAt(i).Id) != null && !_stockAnalisys.FirstOrDefault(c => c.ProductId == productsSubBrandProposed.ElementAt(i).Id).OutOfStock)
                    {
                        inStockProducts.Add(productsSubBrandProposed.ElementAt(i));
                    }
                }

                productsSubBrandProposed = inStockProducts;
                AllproductsSubBrand = allProductsCopy;
                if (switchBoardMatrix != null)
                {
                    // The criteria, alternative and matrix proposal groups are built only when at
                    // least one matrix row matched the selected product.
                    if (switchBoardMatrix.Any(c => c != null))
                    {
                        // The valid matrix comes from the interview service, separately from the
                        // rows matched above. Each product id read from it is first resolved to an
                        // active product before its sub-brand is used.
                        var validMatrix = await _interviewService.GetValidSwitchBoardMatrix();
                        // Records whether the shown product is the criteria product; this decides
                        // the group order when the slider value is 5.
                        if (_interviewService.CriteriaProductId != null && InternalProductToShow.Id == _interviewService.CriteriaProductId.Value)
                        {
                            criteriaEqualsToProposed = true;
                        }
                        //add subbrand criteria
                        if (_interviewService.CriteriaProductId != null)
                        {
                            // Criteria group: the in-stock siblings in the criteria product's
                            // sub-brand, ordered by Id.
                            var productToGetTheSubbrand = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync()).FirstOrDefault(c => c.Id == _interviewService.CriteriaProductId && !c.Inactive);
                            if (productToGetTheSubbrand != null)
                            {
                                productsSubBrandCriteria = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync()).Where(c => c.SubBrandId == productToGetTheSubbrand.SubBrandId && c.IsSOLVATIAProduct && c.Id != InternalProductToShow.Id && !c.Inactive);
                                
                                List<Data.Entities.Models.Product> criteriaInStock = new List<Data.Entities.Models.Product>();
                                for (int i = 0; i < productsSubBrandCriteria.Count(); i++)
                                {
                                    if (_stockAnalisys.FirstOrDefault(c => c.ProductId == productsSubBrandCriteria.ElementAt(i).Id) != null && !_stockAnalisys.FirstOrDefault(c => c.ProductId == productsSubBrandCriteria.ElementAt(i).Id).OutOfStock)
                                    {
                                        criteriaInStock.Add(productsSubBrandCriteria.ElementAt(i));
                                    }
                                }
                                productsSubBrandCriteria = criteriaInStock;
                                

                                productsSubBrandCriteria = productsSubBrandCriteria.OrderBy(c => c.Id);

                                productToGetTheSubbrand = null;
                            }
                        }
                        //add subbrand alternative
                        if (validMatrix != null)
                        {
                            // Alternative group, built the same way from the matrix's
                            // AlternativeProductId.
                            if (validMatrix.AlternativeProductId != null)
                            {
                                var productToGetTheSubbrand = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync(1000, 0, c => c.Id == validMatrix.AlternativeProductId.Value && !c.Inactive)).FirstOrDefault();
                                if (productToGetTheSubbrand != null)
                                {
                                    productsSubBrandAlternative = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync(1000, 0, c => c.SubBrandId == productToGetTheSubbrand.SubBrandId && c.IsSOLVATIAProduct == true && c.Id != InternalProductToShow.Id && !c.Inactive));
                                    if (productsSubBrandAlternative != null)
                                    {
                                        List<Data.Entities.Models.Product> alternativeInStock = new List<Data.Entities.Models.Product>();
                                        for (int i = 0; i < productsSubBrandAlternative.Count(); i++)
                                        {
                                            if (_stockAnalisys.FirstOrDefault(c => c.ProductId == productsSubBrandAlternative.ElementAt(i).Id) != null && !_stockAnalisys.FirstOrDefault(c => c.ProductId == productsSubBrandAlternative.ElementAt(i).Id).OutOfStock)
                                            {
                                                alternativeInStock.Add(productsSubBrandAlternative.ElementAt(i));
                                            }
                                        }
                                        productsSubBrandAlternative = alternativeInStock;
                                        
                                        productsSubBrandAlternative = productsSubBrandAlternative.OrderBy(c => c.Id);

                                    }
                                }
                            }
                        }

                        if (validMatrix != null)
                        {
                            // With a slider value of 5 and a nonzero ProposedProductId, the
                            // sub-brand of the matrix's proposed product replaces the proposal
                            // group built above.
                            if (validMatrix.ProposedProductId != 0 && _interviewService.CurrentSurvey.SliderAppearanceValue == 5)
                            {
                                var productToGetTheSubbrand = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync(1000, 0, c => c.Id == validMatrix.ProposedProductId && !c.Inactive)).FirstOrDefault();
                                if (productToGetTheSubbrand != null)
                                {
                                    productsSubBrandProposed = (await DatabaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync(1000, 0, c => c.SubBrandId == productToGetTheSubbrand.SubBrandId && c.IsSOLVATIAProduct == true && c.Id != InternalProductToShow.Id  && !c.Inactive));
                                    if (productsSubBrandProposed != null)
                                    {
                                        List<Data.Entities.Models.Product> proposedInStock = new List<Data.Entities.Models.Product>();
                                        for (int i = 0; i < productsSubBrandProposed.Count(); i++)
                                        {
                                            if (_stockAnalisys.FirstOrDefault(c => c.ProductId == productsSubBrandProposed.ElementAt(i).Id) != null && !_stockAnalisys.FirstOrDefault(c => c.ProductId == productsSubBrandProposed.ElementAt(i).Id).OutOfStock)
                                            {
                                                proposedInStock.Add(productsSubBrandProposed.ElementAt(i));
                                            }
                                        }
                                        productsSubBrandProposed = proposedInStock;
                                        
                                        productsSubBrandProposed = productsSubBrandProposed.OrderBy(c => c.Id);

                                    }
                                }

                            }
                        }
                    }
                }
            }

            // When neither branch loaded the product table, allProducts stays empty.
            if (AllproductsSubBrand != null)
            {
                allProducts.AddRange(AllproductsSubBrand);
            }
            // Group order: for any slider value other than 5 it is proposal, alternative,
            // criteria. For 5 the criteria group moves to the front, unless the shown product is
            // itself the criteria product.
            if (_interviewService.CurrentSurvey.SliderAppearanceValue != 5)
            {
                if (productsSubBrandProposed != null)
                {
                    products.AddRange(productsSubBrandProposed.Where(c => !c.Inactive).ToList());
                }
                if (productsSubBrandAlternative != null)
                {
                    products.AddRange(productsSubBrandAlternative.Where(c => !c.Inactive).ToList());
                }
                if (productsSubBrandCriteria != null)
                {
                    products.AddRange(productsSubBrandCriteria.Where(c => !c.Inactive).ToList());
                }
            }
            else
            {
                if (criteriaEqualsToProposed)
                {
                    if (productsSubBrandProposed != null)
                    {
                        products.AddRange(productsSubBrandProposed.Where(c => !c.Inactive).ToList());
                    }
                    if (productsSubBrandAlternative != null)
                    {
                        products.AddRange(productsSubBrandAlternative.Where(c => !c.Inactive).ToList());
                    }
                    if (productsSubBrandCriteria != null)
                    {
                        products.AddRange(productsSubBrandCriteria.Where(c => !c.Inactive).ToList());
                    }
                }
                else
                {
                    if (productsSubBrandCriteria != null)
                    {
                        products.AddRange(productsSubBrandCriteria.Where(c => !c.Inactive).ToList());
                    }
                    if (productsSubBrandProposed != null)
                    {
                        products.AddRange(productsSubBrandProposed.Where(c => !c.Inactive).ToList());
                    }
                    if (productsSubBrandAlternative != null)
                    {
                        products.AddRange(productsSubBrandAlternative.Where(c => !c.Inactive).ToList());
                    }
                }
            }

            // Strip candidates must be active and have a stock screen picture; Distinct drops
            // repeats, such as the group added twice in the first branch.
            var filteredProducts = products.Where(c => !c.Inactive && c.ContentStockScreenId != null).Distinct().ToList();
            // With two or more candidates, a selected product that is not the proposal is taken
            // out. Example: candidates [7 shown, 9, 4 selected] with proposal 7 give [7, 9]; with
            // a single candidate nothing is removed.
            if (filteredProducts.Count >= 2 && _interviewService.SelectedProduct != null)
            {
                if (_interviewService.SelectedProduct.Id != proposedProduct.Id)
                {
                    filteredProducts = filteredProducts.Where(o => o.Id != _interviewService.SelectedProduct.Id).ToList();
                }
            }

            // Everything gathered in products leaves allProducts, including products without a
            // picture, so the service's AllProducts holds only products outside these groups.
            foreach (var product in products)
            {
                allProducts.Remove(product);
            }


            // With a slider value of 5, the default max-criteria product is appended when it is
            // missing from the strip and in stock. Otherwise the valid matrix's appearance product
            // may be appended instead.
            if (_interviewService.DefaultProposedProductMaxCriteria != null && _interviewService.CurrentSurvey.SliderAppearanceValue == 5 && !filteredProducts.Any(o => o.Id == _interviewService.DefaultProposedProductMaxCriteria.Id) && _stockAnalisys.FirstOrDefault(c => c.ProductId == _interviewService.DefaultProposedProductMaxCriteria.Id) != null && !_stockAnalisys.FirstOrDefault(c => c.ProductId == _interviewService.DefaultProposedProductMaxCriteria.Id).OutOfStock)
            {
                filteredProducts.Add(_interviewService.DefaultProposedProductMaxCriteria);
            }
            else
            {
                var validMatrix = await _interviewService.GetValidSwitchBoardMatrix();
                if (validMatrix != null)
                {
                    if (validMatrix.AppearanceProductId != null)
                    {
                        // Looked up in allProducts, so an appearance product already in the
                        // gathered groups is never added by this step.
                        var appearanceProduct = allProducts.FirstOrDefault(p => p.Id == validMatrix.AppearanceProductId.Value);
                        if (appearanceProduct != null && !filteredProducts.Contains(appearanceProduct))
                            filteredProducts.Add(appearanceProduct);
                    }
                }
            }

            var productsPicturesIds = filteredProducts.Select(o => o.ContentStockScreenId);

            // Picture rows for all candidates are read in one query and matched to each product
            // below.
            var content = (await DatabaseService.GetRepository<Data.Entities.Models.Content>().GetAllAsync(10000, 0, o => productsPicturesIds.Contains(o.Id))).ToList();

            try
            {
                // First throws when any candidate has no matching picture row. The catch then
                // shows an empty strip instead of a partial one.
                ProductsOfTheSameBrand = new ObservableCollection<ImageEntry>(filteredProducts.Select(o => new ImageEntry(content.First(c => c.Id == o.ContentStockScreenId).Url, id: o.Id, onClick: (id =>
                {
                    var prod = filteredProducts.FirstOrDefault(a => a.Id == id);
                    if (prod != null)
                    {
                        // Tapping assigns the product on the main thread, which reruns the
                        // registered handler and rebuilds the details and strip around the tapped
                        // product.
                        Device.BeginInvokeOnMainThread(() => InternalProductToShow = prod);
                    }
                    return Task.FromResult(0);
                }))));
            }
            catch
            {
                ProductsOfTheSameBrand = new ObservableCollection<ImageEntry>();
            }


            // The service receives new lists: the products outside the groups, and the final strip
            // candidates in strip order.
            _interviewService.AllProducts = allProducts.ToList();
            _interviewService.ProposedProducts = filteredProducts.ToList();
            productsSubBrandProposed = null;
            productsSubBrandCriteria = null;
            productsSubBrandAlternative = null;
            _productListInitialized = true;
        }

        /// <summary>
        /// Opens the video player modally on the app's survey navigation page. Any exception while
        /// pushing it shows a dialog with the fixed texts "No video" and "Video" instead of
        /// propagating.
        /// </summary>
        async Task OnShowVideoAsync()
        {
            try
            {
                if (ProductVideoShown && !string.IsNullOrWhiteSpace(ProductVideo))
                {
                    await App.SurveyNavigationPage.Navigation.PushModalAsync(new Activity.Video.VideoPlayerPage(ProductVideo));
                }
            }
            catch (Exception ex)
            {
                await _dialogService.ShowMessage("No video", "Video");
            }
        }
    }
}
