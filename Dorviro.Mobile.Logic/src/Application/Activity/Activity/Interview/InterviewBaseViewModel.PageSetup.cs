/*
 * Copies the question texts and mandatory flags from the QuestionFields lookup into the interview
 * view model's bindable properties, and turns semicolon-separated country id lists into phone
 * prefixes or country names read from the local CountryCode table. It also builds the five product
 * tab view models and refreshes them when the product page is opened. It loads the slider criteria
 * values from the current survey. Finally it picks the criteria texts and a default proposed
 * product from criteriaModel, then resolves the key visual URL of the proposed product. GetCountry
 * is shared by the page questions, the per-page DQ questions and the global survey questions.
 */
using Dorviro.Mobile.Data.Entities;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.BrandStory;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.CigarreteAnimation;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Details;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.ImageGallery;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.TobaccoMix;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Storage.Core;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview
{
    public partial class InterviewBaseViewModel : ThemableViewModel, IDisposable
    {
        #region Methods

        /// <summary>
        /// Initializes the question.
        /// </summary>
        private async Task InitializeQuestion()
        {
            // Each block takes the first key in QuestionFields whose QuestionName matches, so if
            // two keys share a name only the first counts. When nothing matches, the paired
            // properties keep whatever they held before. A mandatory label is trimmed and gets a
            // trailing asterisk, so "Gender " becomes "Gender*", while an optional label keeps its
            // text untrimmed.
            var question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "AgeVerificationFieldView");
            if (question != null)
            {
                QuestionTextAgeVerification = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryAgeVerification = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "AlternativeBrandFieldView");
            if (question != null)
            {
                QuestionTextAlternativeBrand = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryAlternativeBrand = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "BrandCurrentProductFieldView");
            if (question != null)
            {
                QuestionTextBrandCurrentProduct = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryBrandCurrentProduct = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "BrandCurrentProduct2FieldView");
            if (question != null)
            {
                QuestionTextBrandCurrentProduct2 = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryBrandCurrentProduct2 = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "BrandCurrentProduct3FieldView");
            if (question != null)
            {
                QuestionTextBrandCurrentProduct3 = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryBrandCurrentProduct3 = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "CommentsFieldView");
            if (question != null)
            {
                QuestionTextComments = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryComments = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "ConsentFieldView");
            if (question != null)
            {
                // A consent question with null or empty text falls back to ConsentLetterQuestion.
                // The fallback is written onto the question object itself, so anything else that
                // reads this key later sees the fallback text too.
                if (string.IsNullOrEmpty(question.QuestionText))
                {
                    question.QuestionText = ConsentLetterQuestion;
                }

                QuestionTextConsent = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryConsent = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "CriteriaSlidersFieldView");
            if (question != null)
            {
                QuestionTextCriteriaSliders = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryCriteriaSliders = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "GenderFieldView");
            if (question != null)
            {
                QuestionTextGender = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryGender = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "IncentivesFieldView");
            if (question != null)
            {
                QuestionTextIncentives = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryIncentives = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SolvatiaProductFieldView");
            if (question != null)
            {
                QuestionTextSolvatiaProduct = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatorySolvatiaProduct = question.isMandatory;
            }

            // Product, ProposedProduct and SurveyResume take the plain text with no asterisk even
            // when mandatory, though their mandatory flags are still copied.
            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "ProductFieldView");
            if (question != null)
            {
                QuestionTextProduct = question.QuestionText;
                IsMandatoryProduct = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "ProposedProductFieldView");
            if (question != null)
            {
                QuestionTextProposedProduct = question.QuestionText;
                IsMandatoryProposedProduct = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SignatureAtEndFieldView");
            if (question != null)
            {
                QuestionTextSignatureAtEnd = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatorySignatureAtEnd = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SmokerFieldView");
            if (question != null)
            {
                QuestionTextSmoker = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatorySmoker = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SurveyResumeFieldView");
            if (question != null)
            {
                QuestionTextSurveyResume = question.QuestionText;
                IsMandatorySurveyResume = question.isMandatory;
            }
            // For every page list in DQQuestions, phone questions get "+"-prefixed dialling codes
            // and country questions get country names. Each GetCountry call is awaited in turn and
            // reads the CountryCode table again, so a page with three such questions makes three
            // full reads.
            if (DQQuestions.Any())
            {
                foreach (var pageDQquestion in DQQuestions.Values)
                {
                    int ind = 0;
                    while (ind < pageDQquestion.Count)
                    {
                        if (pageDQquestion[ind].CurrentPageQuestion.QuestionName.Equals("PhoneFieldView"))
                        {
                            pageDQquestion[ind].CountryCodes = await GetCountry(pageDQquestion[ind].CurrentPageQuestion.CountryPhoneCode, isCountryCode: true);
                        }
                        else if (pageDQquestion[ind].CurrentPageQuestion.QuestionName.Equals("CountryFieldView"))
                        {
                            pageDQquestion[ind].Countries = await GetCountry(pageDQquestion[ind].CurrentPageQuestion.Country, isCountryCode: false);
                        }
                        ind++;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the global survey questions.
        /// </summary>
        private async Task InitializeQuestionGlobal()
        {
            // Same first-match and asterisk pattern as InitializeQuestion, but for the global
            // survey fields, writing QuestionValue* and IsMandatoryGlobal* properties.
            var question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SurveyFirstName");
            if (question != null)
            {
                QuestionValueFirstName = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryGlobalFirstName = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SurveyLastName");
            if (question != null)
            {
                QuestionValueLastName = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryGlobalLastName = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SurveyEmail");
            if (question != null)
            {
                QuestionValueSurveyEmail = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryGlobalEmail = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SurveyPhoneNumber");
            if (question != null)
            {
                QuestionValuePhoneNumber = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                // The phone question also carries its allowed length range and the dialling codes
                // offered beside the number entry.
                MinPhoneLengthSurveyPhoneNumber = question.PhoneNumberMinLength;
                MaxPhoneLengthSurveyPhoneNumber = question.PhoneNumberMaxLength;
                CountryCodesSurveyPhone = await GetCountry(question.CountryPhoneCode, isCountryCode: true);
                IsMandatoryGlobalPhoneNumber = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SurveyConsent");
            if (question != null) {
                QuestionValueConsent = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryGlobalConsent = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SurveyAddressFirstLine");
            if (question != null)
            {
                QuestionValueAddressFirstLine = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryGlobalAddressFirstLine = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SurveyAddressCity");
            if (question != null)
            {
                QuestionValueAddressCity = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryGlobalAddressCity = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SurveyAddressZipCode");
            if (question != null)
            {
                QuestionValueAddressZipCode = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryGlobalAddressZipCode = question.isMandatory;
            }

            question = QuestionFields.Keys.FirstOrDefault(q => q.QuestionName == "SurveyAddressCountry");
            if (question != null)
            {
                QuestionValueAddressCountry = question.isMandatory ? $"{question.QuestionText.Trim()}*" : question.QuestionText;
                IsMandatoryGlobalAddressCountry = question.isMandatory;
                // The country list is resolved to display names, not codes, because isCountryCode
                // is false here.
                CountryList = await GetCountry(question.Country, isCountryCode: false);
            }
        }

        /// <summary>
        /// Runs only when at least one of configurable fields 9, 10 or 11 is a phone field;
        /// otherwise CountryCodes is left as it was. The codes are copied in configuration order,
        /// and duplicates are kept. The method finishes synchronously and returns an already
        /// completed task.
        /// </summary>
        private Task InitializeCountryCodes()
        {
            if (IsPhoneConfigurableField9 || IsPhoneConfigurableField10 || IsPhoneConfigurableField11)
            {
                List<string> ccCountryCodes = new List<string>();
                foreach (var cp in _configuration.CountryPhoneCodes)
                {
                    ccCountryCodes.Add(cp.CountryCode);
                }

                CountryCodes = ccCountryCodes;
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// A null id list returns null rather than an empty list, and callers store that null as
        /// is. Otherwise the list is split on ';', so "12;34" yields two lookups against every
        /// CountryCode row (up to 10000 read). Results follow input order, ids with no matching row
        /// are skipped, and a repeated id gives a repeated entry.
        /// </summary>
        private async Task<List<string>> GetCountry(string countryIdList, bool isCountryCode)
        {
            if (countryIdList != null)
            {
                var countryIds = countryIdList.Split(';');
                var countryCodes = new List<string>();
                var countryCodesDb = await _databaseService.GetRepository<CountryCode>().GetAllAsync(10000, 0, null);
                foreach (var countryId in countryIds)
                {
                    var country = countryCodesDb.FirstOrDefault(c => c.IdCountry.Equals(countryId));
                    if (country != null)
                    {
                        if (isCountryCode)
                        {
                            // A stored Code of "44" becomes "+44".
                            countryCodes.Add("+" + country.Code);
                        }
                        else
                        {
                            // A matched country with no name still adds an entry, as "", so one
                            // entry is added per matched id.
                            countryCodes.Add(country.CountryName ?? "");
                        }
                    }
                }
                return countryCodes;
            }
            return null;
        }

        /// <summary>
        /// Initializes the product page.
        /// </summary>
        private Task InitializeProductPage()
        { 
            // Each call builds five new sub view models, replacing any held before. They share
            // this view model's theme and services, so state the interview service holds is
            // visible to all of them.
            ProductDetailVM = new ProductDetailViewModel(Theme, _dialogService, _databaseService, _interviewService);
            ProductCigaretteAnimationVM = new ProductCigaretteAnimationViewModel(_fileSystem, Theme, _dialogService, _databaseService, _interviewService);
            ProductImageGalleryVM = new ProductImageGalleryViewModel(_fileSystem, Theme, _dialogService, _databaseService, _interviewService);
            ProductBrandStoryVM = new ProductBrandStoryViewModel(_fileSystem, Theme, _dialogService, _databaseService, _interviewService);
            ProductTobaccoMixVM = new ProductTobaccoMixViewModel(_fileSystem, Theme, _dialogService, _databaseService, _interviewService);
            return Task.FromResult(0);
        }

        private Task OnNavigatedProductPageAsync()
        {
            // The work is posted to the main thread and the returned task is already complete, so
            // a caller awaiting this method does not wait for the tabs to refresh. Each chained
            // assignment writes the same flag to the interview service and to the tab property.
            // Tobacco mix and image gallery depend on the proposed sub-brand's content ids;
            // cigarette animation and brand story depend on the proposed product's content ids. A
            // missing sub-brand or product disables its tabs.
            Device.BeginInvokeOnMainThread(async () =>
            {
                TobaccoMixTabIsEnabled = _interviewService.EnabledTobaccoMix = _interviewService.ProposedSubBrand != null && _interviewService.ProposedSubBrand.ContentTobaccoId.HasValue;
                CigaretteTabIsEnabled = _interviewService.EnabledCigaretteAnimation = _interviewService.ProposedProduct != null && _interviewService.ProposedProduct.ContentCigaretteAnimationId.HasValue;
                ImageGalleryTabIsEnabled = _interviewService.EnabledImageGallery = _interviewService.ProposedSubBrand != null && _interviewService.ProposedSubBrand.ContentImageGalleryId.HasValue;
                BrandStoryTabIsEnabled =  _interviewService.EnabledBrandStory = _interviewService.ProposedProduct != null && _interviewService.ProposedProduct.ContentBrandHistoryId.HasValue;

                // Only ProductDetailVM is checked, which holds because InitializeProductPage
                // always sets all five together.
                if (this.ProductDetailVM == null)
                {
                    await InitializeProductPage();
                }

                // The sub view models are refreshed one after another in this fixed order, each
                // awaited before the next starts.
                await this.ProductDetailVM.OnNavigatedAsync(null);
                await this.ProductCigaretteAnimationVM.OnNavigatedAsync(null);
                await this.ProductImageGalleryVM.OnNavigatedAsync(null);
                await this.ProductBrandStoryVM.OnNavigatedAsync(null);
                await this.ProductTobaccoMixVM.OnNavigatedAsync(null);
                // Raised only after all five refreshes finish, so listeners see the final
                // tab-enabled flags.
                OnMenuItemEnabledChanged?.Invoke();
            });
            return Task.FromResult(0);
        }

        /// <summary>
        /// Initializes the slider criteria.
        /// </summary>
        private Task InitializeSliderCriteria()
        {
            // Without a current survey, the four slider properties keep their previous values.
            if (_interviewService.CurrentSurvey != null)
            {
                Taste = _interviewService.CurrentSurvey.SliderTasteValue;
                Price = _interviewService.CurrentSurvey.SliderPriceValue;
                Appeareance = _interviewService.CurrentSurvey.SliderAppearanceValue;
                BoxSize = _interviewService.CurrentSurvey.SliderBoxSize;
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// Does nothing with criteria when criteriaModel is null, but still goes on to
        /// SetKeyVisual.
        /// </summary>
        private async Task InitializeKeyVisualProductAsync()
        {
            if (criteriaModel != null)
            {
                var switchBoardMatrix = criteriaModel.SwitchBoard;
                var criteria = criteriaModel.Criteria;
                var criteriaValue = criteriaModel.CriteriaValue;

                // The criteria names are rewritten to the spellings compared against
                // HighestCriteria in the stored ProductCriteria rows, for example "BoxSize"
                // becomes "Box Size".
                if (criteria == "BoxSize") criteria = "Box Size";
                else if (criteria == "Appeareance") criteria = "Appareance";
                if (switchBoardMatrix != null)
                {
                    // Only the first row matching the activity type, the proposed product and the
                    // highest criteria is used. When none matches, the three text properties are
                    // set to null, not left unchanged.
                    var intervieProductCriteria = (await _databaseService.GetRepository<ProductCriteria>().GetAllAsync(10000, 0, c => c.ActivityTypeId == switchBoardMatrix.ActivityTypeId &&
                                                                                                                         c.ProposedProductId == _interviewService.ProposedProduct.Id &&
                                                                                                                         c.HighestCriteria == criteria)).FirstOrDefault();
                    TextAbove = intervieProductCriteria?.TextAboveCriteria;
                    TextMiddle = intervieProductCriteria?.TextMiddleCriteria;
                    TextDown = intervieProductCriteria?.TextDownCriteria;
                }
                // A default proposed product is looked up only for a positive criteria value with
                // a switchboard present. If no product has that id,
                // DefaultProposedProductMaxCriteria is set to null.
                if ((criteriaValue > 0) && (switchBoardMatrix != null))
                {
                    var proposedProduct = (await _databaseService.GetRepository<Dorviro.Mobile.Data.Entities.Models.Product>().GetAllAsync(10000, 0, o => o.Id == switchBoardMatrix.ProposedProductId)).FirstOrDefault();
                    _interviewService.DefaultProposedProductMaxCriteria = proposedProduct;
                }

            }
            await SetKeyVisual();
        }

        /// <summary>
        /// Sets the key visual.
        /// </summary>
        private async Task SetKeyVisual()
        {
            // Any exception from the lookups is caught and not rethrown, so HasSliderCriteria may
            // already be updated while KeyVisual is not.
            try 
            { 
                if (_interviewService.ProposedProduct != null)
                {
                    // HasSliderCriteria is updated only when the proposed product has a key visual
                    // id; otherwise both it and KeyVisual keep their earlier values.
                    if (_interviewService.ProposedProduct.ContentKeyVisualId.HasValue)
                    {
                        HasSliderCriteria = _interviewService.CurrentActivityType.SliderFlag;
                        var keyVisualId = _interviewService.ProposedProduct.ContentKeyVisualId.Value;
                        var content = (await _databaseService.GetRepository<Content>().GetAllAsync(10000, 0, o => o.Id == keyVisualId)).FirstOrDefault();
                        // If no Content row has the id, KeyVisual keeps its previous URL.
                        if (content != null)
                        {
                            KeyVisual = content.Url;
                        }
                    }
                }
            }
            catch (Exception) 
            {
                System.Diagnostics.Debugger.Break();
            }
        }
        #endregion
    }
}
