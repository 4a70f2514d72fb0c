/*
 * Prepares the interview's conclusion-screen lists and records the device position. The
 * proposed-product list is built from the interview service or the database and then stripped of
 * out-of-stock items. Incentive offers come from rules matched against up to three proposed
 * products' brand, sub-brand and quantity. Brands are limited to those that have an active
 * sub-brand with an active product. Repositories come from _databaseService and interview state
 * from _interviewService. Results go to bindable properties, and the incentive builder ends by
 * calling EvaluateIncentives on the new list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Extensions;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Conclusion;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.ConsumerProfile;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview
{
    public partial class InterviewBaseViewModel : ThemableViewModel, IDisposable
    {
        private async Task InitilizeConclusionFiledsAsync()
        {
            // Products are loaded unfiltered; the activity-type lookup and the database fallback
            // each apply the Inactive check themselves.
            var products = await _databaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync();
            var enableFreeProducts = _configuration.EnableFreeProducts;
            var stockAnalysis = await _databaseService.GetRepository<StockAnalysis>().GetAllAsync();
            Data.Entities.Models.Product currentActivityProduct = null;
            // The activity type's own product is kept aside as a last-resort entry, used only when
            // every other candidate is dropped further down.
            if (_interviewService.CurrentActivityType != null)
                if (_interviewService.CurrentActivityType.ProductId != null)
                    currentActivityProduct = products.FirstOrDefault(c => c.Id == _interviewService.CurrentActivityType.ProductId && !c.Inactive);
            var selectedProduct = _interviewService.SelectedProduct;
            Brand = selectedProduct?.SubBrandName;
            CurrentProduct = selectedProduct?.Name;
            ProposedProductsToShow = new ObservableCollection<Data.Entities.Models.Product>();
            // With free products enabled, the list holds the interview's proposed products
            // followed by every flagged product from AllProducts not already among them by Id. For
            // example, proposed [A, B] and flagged [B, C] give [A, B, C].
            if (enableFreeProducts)
            {
                if (_interviewService.AllProducts != null)
                {
                    var currentProducts = _interviewService.ProposedProducts;
                    var extraProducts = new List<Data.Entities.Models.Product>(_interviewService.AllProducts.Where(o => o.IsSOLVATIAProduct == true));
                    if (currentProducts != null)
                    {
                        var ids = currentProducts.Select(x => x.Id);
                        // RemoveAll works on the new list built from AllProducts, so the interview
                        // service's collection is not altered.
                        extraProducts?.RemoveAll(x => ids.Contains(x.Id));
                        ProposedProductsToShow.AddRange(currentProducts);
                    }
                    ProposedProductsToShow.AddRange(extraProducts);
                }
                else
                {
                    // Without a product list from the interview service, active products with the
                    // IsSOLVATIAProduct flag are read from the database and sorted by name.
                    var productsToShow = products.Where(product => !product.Inactive && product.IsSOLVATIAProduct == true).OrderBy(p => p.Name);
                    ProposedProductsToShow.AddRange(productsToShow);
                }
            }
            else if (_interviewService.ProposedProducts != null)
                ProposedProductsToShow.AddRange(_interviewService.ProposedProducts);

            // The stored proposed product is appended when it is not already in the list, so it
            // can be preselected even if it is neither flagged nor among ProposedProducts.
            if (_interviewService.ProposedProduct != null)
            {
                if (ProposedProductsToShow.Any(o => o == _interviewService.ProposedProduct) == false)
                    ProposedProductsToShow.Add(_interviewService.ProposedProduct);
            }

            if (_interviewService.ProposedProduct != null)
            {
                InitialProposedProduct = _interviewService.ProposedProduct;
                ProposedProductSelected = _interviewService.ProposedProduct;
            }

            // A product counts as out of stock when any stock analysis row for its Id has
            // OutOfStock set.
            var outOfStockProducts = new ObservableCollection<Data.Entities.Models.Product>();
            foreach (var productToShowitem in ProposedProductsToShow)
            {
                var stk = stockAnalysis.FirstOrDefault(o => (o.ProductId == productToShowitem.Id) && o.OutOfStock);
                if (stk != null)
                {
                    outOfStockProducts.Add(productToShowitem);
                }
            }
            // When anything is removed, the list is rebuilt and the selection resets to the first
            // remaining product. This happens even if the previously selected product was in
            // stock, and the selection becomes null if nothing remains.
            if (outOfStockProducts.Any())
            {
                var result = ProposedProductsToShow.Except(outOfStockProducts).ToList();
                ProposedProductsToShow = new ObservableCollection<Data.Entities.Models.Product>();
                ProposedProductsToShow.AddRange(result);
                InitialProposedProduct = ProposedProductSelected = ProposedProductsToShow.FirstOrDefault();
            }
            // For example, if all three shown products are out of stock, the list is empty. The
            // activity type's product is then shown and selected without a stock check.
            if (ProposedProductsToShow.Count == 0 && currentActivityProduct != null)
            {
                ProposedProductsToShow.Add(currentActivityProduct);
                InitialProposedProduct = ProposedProductSelected = currentActivityProduct;
            }
        }

        private async Task OnConsentLetter()
        {
            // The popup is pushed onto the Rg.Plugins popup stack with its own view model, built
            // from the configuration and the interview navigation view model.
            var page = new ConsentLetterPopup();
            page.BindingContext = new ConsentLetterViewModel(_configuration, _interviewNavigationViewModel);
            await PopupNavigation.Instance.PushAsync(page);
        }

        private async Task CalculateIncentiveList()
        {
            List<IncentiveModel> incentiveList = new List<IncentiveModel>();
            // Without the incentive flag or a non-blank list code, the empty list still reaches
            // IncentiveData. That hides the incentive section and still runs EvaluateIncentives.
            if (_interviewService.CurrentActivityType.IncentiveFlag && !string.IsNullOrWhiteSpace(_interviewService.CurrentActivityType.IncentiveListCode))
            {
                var incentiveValidCode = _interviewService.CurrentActivityType.IncentiveListCode;
                // A missing product is represented by -1 ids, so that slot only matches rules
                // whose brand and sub-brand are both null. Negative quantities are clamped to 0.
                var proposedSubBrandId = _interviewService.ProposedSubBrand?.Id ?? -1;
                var proposedBrandId = _interviewService.ProposedSubBrand?.BrandId ?? -1;
                var minPurchased = ProductQuantity < 0 ? 0 : ProductQuantity;
                var proposedSubBrandId2 = -1;
                var proposedBrandId2 = -1;
                var minPurchased2 = 0;
                var proposedSubBrandId3 = -1;
                var proposedBrandId3 = -1;
                var minPurchased3 = 0;

                // The second and third slots are enabled by the survey's ProposedProduct2/3. Their
                // sub-brand and brand are resolved from the selected second or third product's
                // SubBrandId.
                if (_interviewService.CurrentSurvey.ProposedProduct2 != null)
                {
                    var subBrands = await _databaseService.GetRepository<SubBrand>().GetAllAsync(filter: c => c.Id == _proposedProductSelected2.SubBrandId);
                    var subBrand = subBrands.FirstOrDefault();
                    proposedSubBrandId2 = subBrand?.Id ?? -1;
                    proposedBrandId2 = subBrand?.BrandId ?? -1;
                    minPurchased2 = ProductQuantity2 < 0 ? 0 : ProductQuantity2;
                }
                if (_interviewService.CurrentSurvey.ProposedProduct3 != null)
                {
                    var subBrands = await _databaseService.GetRepository<SubBrand>().GetAllAsync(filter: c => c.Id == _proposedProductSelected3.SubBrandId);
                    var subBrand = subBrands.FirstOrDefault();
                    proposedSubBrandId3 = subBrand?.Id ?? -1;
                    proposedBrandId3 = subBrand?.BrandId ?? -1;
                    minPurchased3 = ProductQuantity3 < 0 ? 0 : ProductQuantity3;
                }

                var incentiveLists = await _databaseService.GetRepository<Incentive>().GetAllAsync(filter: o => o.Code == incentiveValidCode);
                List<Incentive> incentives = incentiveLists.ToList();
                List<int> incentivesIds = incentives.Select(o => o.Id).Distinct().ToList();
                // A rule matches if it belongs to one of the code's incentives and fits any of the
                // three slots. It fits a slot when its brand and sub-brand each equal that slot's
                // or are null, and its MinPurchasedQty is at most the slot's quantity. For
                // example, a slot with brand 7, sub-brand 12 and quantity 3 matches a rule with
                // BrandId 7, null SubBrandId and MinPurchasedQty 2.
                var matchingRules = await _databaseService.GetRepository<IncentiveRule>().GetAllAsync(filter: o =>
                incentivesIds.Contains(o.IncentiveId) &&
                (((o.BrandId == proposedBrandId || o.BrandId == null) && (o.SubBrandId == proposedSubBrandId || o.SubBrandId == null)) && (o.MinPurchasedQty <= minPurchased) ||
                ((o.BrandId == proposedBrandId2 || o.BrandId == null) && (o.SubBrandId == proposedSubBrandId2 || o.SubBrandId == null)) && (o.MinPurchasedQty <= minPurchased2) ||
                ((o.BrandId == proposedBrandId3 || o.BrandId == null) && (o.SubBrandId == proposedSubBrandId3 || o.SubBrandId == null)) && (o.MinPurchasedQty <= minPurchased3)));

                // Rules with higher ForceQty come first, and the cap keeps the first five. One
                // incentive can appear several times, once per matching rule.
                foreach (var incentiveRule in matchingRules.OrderByDescending(o => o.ForceQty))
                {
                    if (incentiveList.Count >= 5)
                    {
                        break;
                    }
                    var incentive = incentives.FirstOrDefault(o => o.Id == incentiveRule.IncentiveId);
                    if (incentive != null)
                    {
                        // The incentive is non-null inside this branch, so the code is always the
                        // incentive's Code.
                        var incentiveCode = incentive == null ? "" : incentive.Code;
                        // Purchased-product incentives prefer the rule's ProductName, and other
                        // kinds prefer IncentiveType. Each falls back to the other when blank.
                        var incentiveName = (incentive != null && incentive.Kind == IncentiveKind.PurchasedProduct)
                                         ? (string.IsNullOrWhiteSpace(incentiveRule.ProductName) ? incentiveRule.IncentiveType : incentiveRule.ProductName)
                                         : (string.IsNullOrWhiteSpace(incentiveRule.IncentiveType) ? incentiveRule.ProductName : incentiveRule.IncentiveType);

                        incentiveList.Add(new IncentiveModel(Theme, T)
                        {
                            Id = incentive.Id,
                            IncentiveCode = incentiveCode,
                            IncentiveName = incentiveName,
                            IncentivePurchasedSelected = -1,
                            IncentiveQty = incentiveRule.ProposedQty,
                            ForceQty = incentiveRule.ForceQty,
                            SegmentColor = Theme.ButtonModalColor,
                        });
                    }
                }
            }
            // ShowIncentive follows whether any offer was built, and EvaluateIncentives runs on
            // the new collection.
            IncentiveData = new ObservableCollection<IncentiveModel>(incentiveList);
            ShowIncentive = IncentiveData.Count > 0;
            await EvaluateIncentives();
        }

        private async Task LoadGpsLocation()
        {
            var FeatureNotEnabledError = false;
            try
            {
                // The cached position is tried first. A fresh medium-accuracy fix with a
                // ten-second timeout is requested only when none is cached, and its token source
                // is kept in the cts field.
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                    cts = new CancellationTokenSource();
                    location = await Geolocation.GetLocationAsync(request, cts.Token);
                }
                if (location != null)
                {
                    _interviewService.Latitude = location.Latitude;
                    _interviewService.Longitude = location.Longitude;
                }
                else
                {
                    // When no position is obtained, 0.0 is stored for both coordinates, and these
                    // zeros are copied to the survey below.
                    _interviewService.Latitude = 0.0;
                    _interviewService.Longitude = 0.0;
                }
            }
            catch
            {
                // Any exception from either location call leads to the error message. In that case
                // the survey's end coordinates are left as they were.
                FeatureNotEnabledError = true;
            }
            if (FeatureNotEnabledError)
                await _dialogService.ShowMessage("Location services are not enabled or you are not authorized. You need to enable GPS", "Error");
            else
            {
                // The survey's end position is set from the interview service's coordinates only
                // on the non-exception path.
                _interviewService.CurrentSurvey.End_Latitude = _interviewService.Latitude;
                _interviewService.CurrentSurvey.End_Longitude = _interviewService.Longitude;
            }
        }

        private async Task InitializeBrand()
        {
            var brands = await _databaseService.GetRepository<Brand>().GetAllAsync();
            var products = await _databaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync(filter: product => !product.Inactive);
            var subBrands = await _databaseService.GetRepository<SubBrand>().GetAllAsync(filter: sub => !sub.Inactive);

            // For example, a brand whose only active sub-brand has no active product referencing
            // it is dropped. The nested Any calls scan the sub-brand and product lists for every
            // brand.
            brands = brands.Where(b => subBrands.Any(s => s.BrandId == b.Id && products.Any(p => p.SubBrandId == s.Id))).ToList();
            // Both brand selections are cleared and HasBrand reset, so the user picks again from
            // the rebuilt, name-sorted list.
            AlternativeBrandSelected = null;
            BrandSelected = null;
            BrandsToShow = new ObservableCollection<Brand>();
            BrandsToShow.AddRange(brands.OrderBy(o => o.Name));
            HasBrand = false;
        }
    }
}
