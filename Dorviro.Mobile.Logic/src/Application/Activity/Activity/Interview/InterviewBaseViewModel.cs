/*
 * Sets up the interview screen's view model once. It loads question types, reads app configuration
 * into visibility flags, GPS coordinates and incentive choices, and registers change callbacks
 * that copy each bound field into the interview service or its current survey. Most of these
 * callbacks do nothing while no survey is current, and most selection indexes below zero are
 * ignored. After registration, question, brand, slider, configuration, product and country-code
 * data are loaded in sequence on the main thread. The view model then listens for service property
 * changes and new surveys, each of which clears the screen. A run that throws leaves the view
 * model uninitialized, so the next call starts over.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Splat;

using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Extensions;
using Dorviro.Mobile.Data.Entities.Models;

using Dorviro.Mobile.Storage.Core.Services;
using Dorviro.Mobile.Logic.Services;

using Dorviro.Mobile.Logic.Application.Shared.Templates;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview
{
    public partial class InterviewBaseViewModel : ThemableViewModel, IDisposable
    {

        /// <summary>
        /// Completes at most once: _initialized is set only as the last step of the try block. A
        /// call that throws part way leaves it false, so the next call repeats all setup; that is
        /// why the new-survey handler is detached before it is attached again.
        /// </summary>
        public override async Task InitializeAsync()
        {
            if (_initialized)
                return;

            try
            {
                // IsBusy covers the awaited setup below and is reset in the finally block, whether
                // setup succeeds or throws. The main-thread loaders queued near the end may still
                // be running after it is reset.
                IsBusy = true;

                // The database service comes from the Splat locator. It must be resolved before
                // question types are read here and before sub-brands are read in the proposed
                // product callback.
                _databaseService = Locator.Current.GetService<IDatabaseService>();

                // All question types are read into _questionTypes before any change callback is
                // registered.
                _questionTypes = await _databaseService.GetRepository<QuestionTypes>().GetAllAsync();

                // Every new survey clears the screen. The handler is taken off first, so a call
                // that runs again after a failure does not add it twice.
                _interviewService.OnNewSurvey -= ClearUiOnNewSurvey;
                _interviewService.OnNewSurvey += ClearUiOnNewSurvey;

                // Both text colors start in the disabled theme color. EnableTextColor moves to the
                // enabled color only when the product-purchased segment is answered with index 0.
                ActiveTextColor = Theme.DisabledTextColor;


                InterviewButtonText = T["btnNextStep"];

                _configuration = App.Configuration;
                // Age verification visibility, consent letter display and the consent question's
                // label are read from the app configuration once, here.
                IsVisibleAgeVerification = _configuration.AgeVerification;


                ShowConsentLetterQ = _configuration.EnableConsentLetter;
                ConsentLetterQuestion = _configuration.RenameConsentLetterQuestion;

                //Obtaining Geographic location
                if (_configuration.AmbassadorFlag)
                    await LoadGpsLocation();
                else
                {
                    // Without the ambassador flag no GPS lookup is made, and the service's
                    // coordinates are overwritten with 0, 0.
                    _interviewService.Latitude = 0;
                    _interviewService.Longitude = 0;
                }

                //dropdown numeric questions
                if (!string.IsNullOrEmpty(App.Configuration.DropdownNumericIncetivesQuantities))
                {
                    // The configured list is split on commas with no trimming, and "0" and "1" are
                    // put in front only when they are missing as exact entries. Example: "2,5"
                    // gives 0, 1, 2, 5; "1,3" gives 0, 1, 3; " 1,3" gives 0, 1, " 1", 3. An empty
                    // or null setting leaves DropdownNumericIncetives as it was.
                    var incentives = App.Configuration.DropdownNumericIncetivesQuantities.Split(',');

                    DropdownNumericIncetives = new ObservableCollection<string>();

                    if (!incentives.Contains("0"))
                        DropdownNumericIncetives.Add("0");
                    if (!incentives.Contains("1"))
                        DropdownNumericIncetives.Add("1");

                    DropdownNumericIncetives.AddRange(incentives);
                }
                

                // Each RegisterChange call names a bound property and passes one or more delegates
                // that return a Task. The delegates shown copy the property's value into the
                // interview service or CurrentSurvey, and return a completed task when they have
                // no asynchronous work. AgeGroup is copied only when it is 0 or above, so a
                // negative value never overwrites a stored age group.
                RegisterChange(nameof(AgeGroup), EnableDisableControlsByAgeGroup, () =>
                {
                    if (AgeGroup >= 0 && _interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.AgeGroup = AgeGroup;
                    }
                    return Task.FromResult(0);
                });

                // Segment 0 stores the localized man text and any other non-negative index the
                // woman text, while SwitchBoardGender gets the raw index cast to Gender. For index
                // 1 that is the woman text and (Gender)1.
                RegisterChange(nameof(GenderSegmentSelected), () =>
                {
                    if (GenderSegmentSelected >= 0 && _interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.Gender = GenderSegmentSelected == 0 ? T["msgMan"] : T["msgWoman"];
                        _interviewService.CurrentSurvey.SwitchBoardGender = (Gender)GenderSegmentSelected;
                    }
                    return Task.FromResult(0);
                });

                // Only segment 0 counts as a smoker. Index 1 stores false, and a negative index
                // leaves the survey unchanged.
                RegisterChange(nameof(SmokerSegmentSelected), EnableDisableControlsBySmokeEnable, () =>
                {
                    if (SmokerSegmentSelected >= 0 && _interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.Smoker = SmokerSegmentSelected == 0;
                    }
                    return Task.FromResult(0);
                });

                // BrandId becomes null when the brand is cleared, but products are reinitialized
                // only for a non-null brand.
                RegisterChange(nameof(BrandSelected), async () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.BrandId = BrandSelected?.Id;
                    }

                    if (BrandSelected != null)
                        await InitializeProduct(nameof(BrandSelected));
                });

                // For the second and third brands and the sub-brand, InitializeProduct is passed
                // as its own delegate beside the one that stores the id. It is not guarded by a
                // null check as it is for the first brand.
                RegisterChange(nameof(Brand2Selected), () => InitializeProduct(nameof(Brand2Selected)), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.Brand2Id = Brand2Selected?.Id;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(Brand3Selected), () => InitializeProduct(nameof(Brand3Selected)), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.Brand3Id = Brand3Selected?.Id;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(SubBrandSelected), () => InitializeProduct(nameof(SubBrandSelected)), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        // The sub-brand and the second and third products are held on the
                        // interview service, not on CurrentSurvey, but they are still written only
                        // while a survey is current.
                        _interviewService.SelectedSubBrand = SubBrandSelected;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(Product2Selected), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.SelectedProduct2 = Product2Selected;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(Product3Selected), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.SelectedProduct3 = Product3Selected;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(SignatureAtStart), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        // The start signature goes to ConfigurableField4Answer. The end signature,
                        // registered further down, goes to ConfigurableField5Answer.
                        _interviewService.CurrentSurvey.ConfigurableField4Answer = SignatureAtStart;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(ValuePickList), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        // A cleared pick list stores null, not an empty string.
                        _interviewService.CurrentSurvey.ConfigurableField2Answer = ValuePickList == null ? null : ValuePickList.Value;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(ValueYesNo), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        // Only 0 maps to the localized yes. Every other value, a negative one
                        // included, stores the localized no.
                        _interviewService.CurrentSurvey.ConfigurableField3Answer = (ValueYesNo == 0 ? T["msgYes"] : T["msgNo"]);
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(ConfigurableField6Value), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        // Fields 6, 7 and 8 are copied unchanged into their matching survey
                        // answers.
                        _interviewService.CurrentSurvey.ConfigurableField6Answer = ConfigurableField6Value;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(ConfigurableField7Value), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.ConfigurableField7Answer = ConfigurableField7Value;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(ConfigurableField8Value), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.ConfigurableField8Answer = ConfigurableField8Value;
                    }
                    return Task.FromResult(0);
                });

                // False when no activity type is set on the service.
                ShowAlternativeBrand = _interviewService.CurrentActivityType?.ShowAlterntiveBrand ?? false;

                ((AsyncRelayCommand)ContinueCommand).RaiseCanExecuteChanged();

                EnableTextColor = Theme.DisabledTextColor;


                // Picking a product for field 12 writes its Name into ConfigurableField12Value,
                // and clearing it writes an empty string. This callback does not check for a
                // current survey; the ConfigurableField12Value callback below is the one that
                // writes field 12 to the survey.
                RegisterChange(nameof(ConfigurableField12ProductSelected), () =>
                {
                    if (ConfigurableField12ProductSelected != null)
                        ConfigurableField12Value = ConfigurableField12ProductSelected.Name;
                    else
                        ConfigurableField12Value = "";
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(SignatureAtEnd), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.ConfigurableField5Answer = SignatureAtEnd;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(ConfigurableField9Value), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        // When the field is flagged as a phone number, the selected country code
                        // is joined to the entered value with one space. For example, code "+1"
                        // and value "2345" give "+1 2345". Otherwise the value is stored as typed.
                        // Fields 10 and 11 follow the same rule with their own flags.
                        _interviewService.CurrentSurvey.ConfigurableField9Answer = IsPhoneConfigurableField9 ? string.Format("{0} {1}", CountryCodeSelected, ConfigurableField9Value) : ConfigurableField9Value;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(ConfigurableField10Value), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.ConfigurableField10Answer = IsPhoneConfigurableField10 ? string.Format("{0} {1}", CountryCodeSelected, ConfigurableField10Value) : ConfigurableField10Value;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(ConfigurableField11Value), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.ConfigurableField11Answer = IsPhoneConfigurableField11 ? string.Format("{0} {1}", CountryCodeSelected, ConfigurableField11Value) : ConfigurableField11Value;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(ConfigurableField12Value), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.ConfigurableField12Answer = ConfigurableField12Value;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(Comments), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.Comment = Comments;
                    }
                    return Task.FromResult(0);
                });



                // Segment 0 means purchased: quantity becomes 1 and the text color enabled. Any
                // other index means not purchased: quantity 0 and the disabled color. Unlike the
                // other segment callbacks, a negative index is not skipped and counts as not
                // purchased. The quantity and color updates are dispatched to the main thread.
                RegisterChange(nameof(ProductPucharsedSegment), () =>
                {

                    ProductPurchased = ProductPucharsedSegment == 0;
                    if (ProductPurchased)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ProductQuantity = 1;
                            EnableTextColor = Theme.LeftTextColor;
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ProductQuantity = 0;
                            EnableTextColor = Theme.DisabledTextColor;
                        });
                    }


                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.ProductPurchased = ProductPurchased;
                    }
                    return Task.FromResult(0);
                });

                // CalculateIncentiveList is passed as a further delegate for all three quantities
                // and for the three proposed products.
                RegisterChange(nameof(ProductQuantity), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.ProductQuantity = ProductQuantity;
                    }
                    return Task.FromResult(0);
                }, CalculateIncentiveList);

                RegisterChange(nameof(ProductQuantity2), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.ProductQuantity2 = ProductQuantity2;
                    }
                    return Task.FromResult(0);
                }, CalculateIncentiveList);

                RegisterChange(nameof(ProductQuantity3), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.ProductQuantity3 = ProductQuantity3;
                    }
                    return Task.FromResult(0);
                }, CalculateIncentiveList);

                RegisterChange(nameof(ProductSelected), async () =>
                {

                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.SelectedProduct = ProductSelected;
                    }

                    if (ProductSelected != null)
                    {
                        // QuestionFields values are compared with CurrentPageId, and the lookup
                        // takes the first key named ProductFieldView. The proposed product is
                        // refreshed first and the product page handler runs after it, but only
                        // when that page is the one now shown. On any other page, or when no such
                        // question exists, only the selection is stored.
                        var questionPage = (from q in QuestionFields.Keys
                                            where q.QuestionName == "ProductFieldView"
                                            select q).FirstOrDefault();

                        if (questionPage != null && QuestionFields[questionPage] == CurrentPageId)
                        {
                            await UpdateProposedProductAsync();
                            await OnNavigatedProductPageAsync();
                        }
                    }

                });

                RegisterChange(nameof(ProposedProductSelected), async () =>
                {
                    // The proposed product is compared with the one already held by the service,
                    // and the sub-brand is reloaded only when the product changed.
                    // ProposedSubBrand is the first sub-brand with the product's SubBrandId, or
                    // null when none matches or the selection is cleared.
                    if (_interviewService.ProposedProduct != ProposedProductSelected)
                    {
                        _interviewService.ProposedProduct = _proposedProductSelected;
                        var subBrandId = _proposedProductSelected?.SubBrandId;
                        // The filter runs through the repository, so each change of proposed
                        // product costs one sub-brand query.
                        var subbrands = await _databaseService.GetRepository<SubBrand>().GetAllAsync(filter: c => c.Id == subBrandId);
                        _interviewService.ProposedSubBrand = subbrands.FirstOrDefault();
                    }

                    // The survey's copy is compared separately from the service's, so it is
                    // updated even when the service already held this product. Its id becomes null
                    // when the selection is cleared.
                    if (_interviewService.CurrentSurvey != null && _interviewService.CurrentSurvey.ProposedProduct != ProposedProductSelected)
                    {
                        _interviewService.CurrentSurvey.ProposedProduct = ProposedProductSelected;
                        _interviewService.CurrentSurvey.ProposedProductId = ProposedProductSelected?.Id;
                    }
                }, CalculateIncentiveList);

                RegisterChange(nameof(ProposedProductSelected2), async () =>
                {
                    // The second and third proposed products are written only to the survey, with
                    // no service copy and no sub-brand lookup.
                    if (_interviewService.CurrentSurvey != null && _interviewService.CurrentSurvey.ProposedProduct2 != ProposedProductSelected2)
                    {
                        _interviewService.CurrentSurvey.ProposedProduct2 = ProposedProductSelected2;
                        _interviewService.CurrentSurvey.ProposedProductId2 = ProposedProductSelected2?.Id;
                    }
                }, CalculateIncentiveList);

                RegisterChange(nameof(ProposedProductSelected3), async () =>
                {
                    if (_interviewService.CurrentSurvey != null && _interviewService.CurrentSurvey.ProposedProduct3 != ProposedProductSelected3)
                    {
                        _interviewService.CurrentSurvey.ProposedProduct3 = ProposedProductSelected3;
                        _interviewService.CurrentSurvey.ProposedProductId3 = ProposedProductSelected3?.Id;
                    }
                }, CalculateIncentiveList);

                RegisterChange(nameof(ProductToShow), async () =>
                {
                    // The product detail view model is refreshed first, when one exists. Menu
                    // listeners are notified afterwards even when it does not exist.
                    if (ProductDetailVM != null)
                    {
                        await ProductDetailVM.InitializeProductToShow();
                    }

                    OnMenuItemEnabledChanged?.Invoke();
                });

                // Unlike the proposed products, the initial proposed product is written without
                // first comparing it with the survey's value; its id becomes null when it is
                // cleared.
                RegisterChange(nameof(InitialProposedProduct), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.InitialProposedProduct = InitialProposedProduct;
                        _interviewService.CurrentSurvey.InitialProposedProductId = InitialProposedProduct?.Id;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(Taste), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        // Slider values for taste, price, appearance and box size are copied as
                        // given, with no range check here.
                        _interviewService.CurrentSurvey.SliderTasteValue = Taste;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(Price), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.SliderPriceValue = Price;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(Appeareance), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.SliderAppearanceValue = Appeareance;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(BoxSize), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.SliderBoxSize = BoxSize;
                    }
                    return Task.FromResult(0);
                });


                // The name, contact and address fields below turn null into an empty string, so
                // the survey never receives null from them. Consent is the exception and is copied
                // as is.
                RegisterChange(nameof(GlobalFirstName), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.FirstName = String.IsNullOrEmpty(GlobalFirstName) ? String.Empty : GlobalFirstName;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(GlobalLastName), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.LastName = String.IsNullOrEmpty(GlobalLastName) ? String.Empty : GlobalLastName;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(GlobalEmail), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.Email = String.IsNullOrEmpty(GlobalEmail) ? String.Empty : GlobalEmail;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(GlobalPhoneNumber), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.PhoneNumber = String.IsNullOrEmpty(GlobalPhoneNumber) ? String.Empty : GlobalPhoneNumber;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(GlobalPhoneCode), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.PhoneCode = String.IsNullOrEmpty(GlobalPhoneCode) ? String.Empty : GlobalPhoneCode;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(GlobalConsent), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.Consent = GlobalConsent;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(GlobalAddressFirstLine), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.AddressFirstLine = String.IsNullOrEmpty(GlobalAddressFirstLine) ? String.Empty : GlobalAddressFirstLine;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(GlobalAddressCity), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.AddressCity = String.IsNullOrEmpty(GlobalAddressCity) ? String.Empty : GlobalAddressCity;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(GlobalAddressZipCode), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.AddressZipCode = String.IsNullOrEmpty(GlobalAddressZipCode) ? String.Empty : GlobalAddressZipCode;
                    }
                    return Task.FromResult(0);
                });

                RegisterChange(nameof(GlobalAddressCountry), () =>
                {
                    if (_interviewService.CurrentSurvey != null)
                    {
                        _interviewService.CurrentSurvey.AddressCountry = String.IsNullOrEmpty(GlobalAddressCountry) ? String.Empty : GlobalAddressCountry;
                    }
                    return Task.FromResult(0);
                });

                // The seven loaders are queued to the main thread and awaited one after another in
                // this order. The call only schedules them, so InitializeAsync goes on to
                // subscribe and mark itself initialized without waiting for them.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await InitializeQuestion();
                    await InitializeQuestionGlobal();
                    await InitializeSliderCriteria();
                    await InitializeBrand();
                    await InitializeConfigurationFields();
                    await InitializeProductPage();
                    await InitializeCountryCodes();
                });



                // Service property changes are observed only after every callback above has been
                // registered.
                _interviewService.PropertyChanged += InterviewService_PropertyChanged;

                _initialized = true;
            }
            catch (Exception ex)
            {
                // On failure, Debugger.Break is hit before the exception is written to the
                // diagnostic service. _initialized stays false, so the next call retries the whole
                // setup.
                Debugger.Break();
                _diagnosticService.WriteException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Every new survey is handled the same way: the saved flag is ignored and the whole screen
        /// is cleared.
        /// </summary>
        private void ClearUiOnNewSurvey(bool surveySaved)
        {
            ClearUi();
        }

        private void EvaluateConditions(String controlname)
        {
            
        }

    }
}
