/*
 * Builds an interview as a list of pages and drives navigation through them on
 * App.SurveyNavigationPage. InitializeAsync loads question types, then CreateSurveyStructure
 * builds the pages and makes the first one the navigation root, then an OTP popup is shown. Pages
 * come either from a hard-coded default layout or from stored page configuration, page values and
 * page questions. Static pages share one InterviewBaseViewModel and dynamic questionnaire screens
 * share one QuestionnarieViewModel. Every page carries Back, Cancel and Next buttons that pass the
 * page itself as the command parameter. Next validates the page, then pushes the following page or
 * finishes the interview, which rebuilds the structure and shows the OTP popup again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Infrastructure.Converters;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Questionnarie;
using Dorviro.Mobile.Logic.Application.Login;
using Dorviro.Mobile.Logic.Application.Login.OTP;
using Dorviro.Mobile.Logic.Application.Main;
using Dorviro.Mobile.Logic.Application.Main.Main;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Logic.PageFieldsViews;
using Dorviro.Mobile.Logic.Services;
using MvvmHelpers;
using Rg.Plugins.Popup.Services;
using Sharpnado.MaterialFrame;
using Splat;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview
{
    /// <summary>
    /// Holds the shared state (Pages, TotalPages and the two shared view models) that the page
    /// builders fill and the command handlers read by page id.
    /// </summary>
    public class InterviewNavigationViewModel : ThemableViewModel
    {
        /// <summary>
        /// Starts as the configuration's PageCount and is then overwritten with the number of pages
        /// actually built. Next compares page ids against it to decide whether the current page is
        /// the last one.
        /// </summary>
        private int TotalPages;
        /// <summary>
        /// This is the binding context of every non-questionnaire page, so its QuestionFields and
        /// DQQuestions collect entries from all of them, tagged by page id. It is replaced on each
        /// CreateSurveyStructure.
        /// </summary>
        private InterviewBaseViewModel bindingSurvey;
        /// <summary>
        /// This is the binding context of every dynamic questionnaire screen. Its Questions
        /// collection is filled per page id in CreateCustomPageAsync.
        /// </summary>
        private QuestionnarieViewModel bindingQuestionary;
        private readonly InterviewService _interviewService;
        private readonly Storage.Core.Services.IDatabaseService _databaseService;
        private readonly IDialogService _dialogService;
        private readonly ThemeService _themeService;
        /// <summary>
        /// Loaded in InitializeAsync before CreateSurveyStructure runs, because
        /// CreateCustomPageAsync looks up each question's type here.
        /// </summary>
        private IEnumerable<QuestionTypes> _questionTypes;
        /// <summary>
        /// Set from App.Configuration in InitializeCountryCodes, and in CreateDefaultConfiguration
        /// when the consent letter is enabled.
        /// </summary>
        private GeneralSettings _configuration;

        public ICommand BackCommand { get; }
        public ICommand NextCommand { get; }
        public ICommand CancelInterviewCommand { get; }

        /// <summary>
        /// Pages are added in the same order as their page ids (0, 1, 2, ...), so Pages[n] is the
        /// page whose PageId is n. Next relies on this when it indexes with the current position.
        /// </summary>
        public List<ContentPage> Pages { get; set; }
        public List<string> CountryCodes { get; set; }

        /// <summary>
        /// Services come from the Splat locator. All three commands share CanExecute, so none of
        /// them runs while IsBusy is set.
        /// </summary>
        public InterviewNavigationViewModel()
        {
            _interviewService = Locator.Current.GetService<InterviewService>();
            _databaseService = Locator.Current.GetService<Storage.Core.Services.IDatabaseService>();
            _themeService = Locator.Current.GetService<ThemeService>();
            _dialogService = Locator.Current.GetService<IDialogService>();

            // The parameter each command receives is the InterviewBasePage whose button was
            // pressed, set as CommandParameter in CreateCustomPageAsync.
            BackCommand = new AsyncRelayCommand(param => BackCommandExecute(param), CanExecute, this);
            NextCommand = new AsyncRelayCommand(param => NextCommandExecute(param), CanExecute, this);
            CancelInterviewCommand = new AsyncRelayCommand(param => CancelInterviewCommandExecute(param), CanExecute, this);
        }

        /// <summary>
        /// Each handler sets IsBusy while it works, which makes the commands refuse new invocations
        /// until it is cleared.
        /// </summary>
        private bool CanExecute(object param)
        {
            return !IsBusy;
        }

        /// <summary>
        /// The order matters: question types must be loaded before the pages are built, and the OTP
        /// popup is pushed only after the first page is on the navigation stack.
        /// </summary>
        public override async Task InitializeAsync()
        {
            _questionTypes = await _databaseService.GetRepository<QuestionTypes>().GetAllAsync();
            await CreateSurveyStructure();
            await OnOTPAsync();
        }

        /// <summary>
        /// Rebuilds CountryCodes from the current configuration on every call, then opens the OTP
        /// popup with this view model passed as the first argument to OTPViewModel.
        /// </summary>
        private async Task OnOTPAsync()
        {
            await InitializeCountryCodes();

            var otppopup = new OTPPopup { BindingContext = new OTPViewModel(this, null, null, CountryCodes), };
            await PopupNavigation.Instance.PushAsync(otppopup);
        }

        /// <summary>
        /// Replaces Pages and both shared view models, builds the pages, ensures a current survey
        /// exists, and makes the first page the only page on the survey stack.
        /// </summary>
        private async Task CreateSurveyStructure()
        {
            try
            {
                // IsBusy is held for the whole build and cleared in finally, even when the build
                // fails and the app navigates away.
                IsBusy = true;
                // Fresh collections and view models, so a rebuild after an interview finishes
                // starts with no fields, questionnaire screens or pages from the previous run.
                Pages = new List<ContentPage>();
                bindingSurvey = new InterviewBaseViewModel(this);
                bindingQuestionary = new QuestionnarieViewModel();

                // With no PageConfigurationId on the activity type, a fixed five-page layout is
                // used, whose questions come from CreateDefaultConfiguration.
                if (!_interviewService.CurrentActivityType.PageConfigurationId.HasValue)
                {
                    // The Id values 0 to 4 are the keys that CreateDefaultConfiguration puts in
                    // each question's PageValueId. Changing one side without the other leaves that
                    // page without questions.
                    var pageList = new List<PageValue>();
                    var pageOrder = 1;
                    pageList.Add(new PageValue
                    {
                        Id = 0,
                        Name = "Profile",
                        Order = pageOrder++
                    });

                    pageList.Add(new PageValue
                    {
                        Id = 1,
                        Name = "Criteria",
                        Order = pageOrder++
                    });

                    pageList.Add(new PageValue
                    {
                        Id = 2,
                        Name = "ProposedProduct",
                        Order = pageOrder++
                    });

                    pageList.Add(new PageValue
                    {
                        Id = 3,
                        Name = "Product",
                        Order = pageOrder++
                    });

                    // "Conclusion" gets Order 10 so that it sorts after the other pages. The other
                    // pages take orders 1 to 4 from pageOrder.
                    pageList.Add(new PageValue
                    {
                        Id = 4,
                        Name = "Conclusion",
                        Order = 10
                    });

                    // This default PageConfiguration is built in memory only. Its PageCount of 5
                    // is later replaced by the number of pages that actually have questions.
                    var configuration = new PageConfiguration();
                    var pageQuestions = await CreateDefaultConfiguration();
                    configuration.PageCount = pageList.Count;
                    await CreatePageStructure(configuration, pageList, pageQuestions);
                }
                else
                {
                    // The configuration is matched by the activity type's PageConfigurationId, and
                    // the pages are the PageValue rows whose PageId equals the configuration's
                    // pageId.
                    var pageConfigurations = await _databaseService.GetRepository<PageConfiguration>().GetAllAsync();
                    var configuration = pageConfigurations.FirstOrDefault(c => c.Id == _interviewService.CurrentActivityType.PageConfigurationId);
                    var pageValues = await _databaseService.GetRepository<PageValue>().GetAllAsync();
                    var pages = pageValues.Where(p => p.PageId == configuration.pageId);
                    var storedPageQuestions = await _databaseService.GetRepository<PageQuestion>().GetAllAsync();
                    // Questions marked Delete are dropped here. CreateCustomPageAsync filters
                    // Delete again for the default path.
                    var pagequestions = storedPageQuestions.Where(p => !p.Delete && p.PageConfigurationId == configuration.Id);

                    await CreatePageStructure(configuration, pages.ToList(), pagequestions.ToList());
                }

                // A new survey is started only when none is current, so a survey already in
                // progress is kept across a rebuild.
                if (_interviewService.CurrentSurvey == null)
                {
                    await _interviewService.NewSurvey();
                }

                // Inserting the first built page before the current root and then popping to root
                // leaves that page as the only page on the stack. If no page was built, Pages[0]
                // throws and the catch below handles it.
                App.SurveyNavigationPage.Navigation.InsertPageBefore(Pages[0], App.SurveyNavigationPage.Navigation.NavigationStack[0]);

                await App.SurveyNavigationPage.Navigation.PopToRootAsync(false);
            }
            catch (Exception e)
            {
                // Any failure while building is reported to App Center Crashes and the app returns
                // to the main module instead of the interview.
                System.Diagnostics.Debugger.Break();
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                await NavigationService.NavigateToModuleAsync<MainModule>();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Copies the CountryCode of each configured phone-code entry into CountryCodes, in
        /// configuration order. It contains no await, so it completes synchronously.
        /// </summary>
        private async Task InitializeCountryCodes()
        {
            CountryCodes = new List<string>();
            _configuration = App.Configuration;
            foreach (var item in _configuration.CountryPhoneCodes)
            {
                CountryCodes.Add(item.CountryCode);
            }
        }

        /// <summary>
        /// Produces the question list for the default layout. PageValueId picks the page (0
        /// Profile, 1 Criteria, 2 ProposedProduct, 3 Product, 4 Conclusion) and QuestionOrder sorts
        /// questions within that page.
        /// </summary>
        private async Task<List<PageQuestion>> CreateDefaultConfiguration()
        {
            // Only the first ConfigurableFields record is used. When there is none, every optional
            // configurable field below is left out.
            var configurableFields = (await _databaseService.GetRepository<ConfigurableFields>().GetAllAsync()).FirstOrDefault();
            var pageQuestions = new List<PageQuestion>();

            // The consent question takes order 1, so when enabled it comes first on the profile
            // page, ahead of gender at order 2.
            if (App.Configuration.EnableConsentLetter)
            {
                _configuration = App.Configuration;
                pageQuestions.Add(new PageQuestion
                {
                    PageValueId = 0,
                    QuestionName = "ConsentFieldView",
                    QuestionOrder = 1,
                    QuestionText = _configuration.RenameConsentLetterQuestion,
                    QuestionMandatoryMsgs = ""
                });
            }

            pageQuestions.Add(new PageQuestion
            {
                PageValueId = 0,
                QuestionName = "GenderFieldView",
                QuestionOrder = 2,
                QuestionText = T["lblGenderField"],
                isMandatory = true,
                QuestionMandatoryMsgs = "Please select gender"
            });

            pageQuestions.Add(new PageQuestion
            {
                PageValueId = 0,
                QuestionName = "AgeVerificationFieldView",
                QuestionOrder = 3,
                QuestionText = T["lblAgeGroupField"],
                isMandatory = true,
                QuestionMandatoryMsgs = "Please select age"
            });

            pageQuestions.Add(new PageQuestion
            {
                PageValueId = 0,
                QuestionName = "SmokerFieldView",
                QuestionOrder = 4,
                QuestionText = T["lblSmokerField"],
                isMandatory = true,
                QuestionMandatoryMsgs = "Please select if smoker or not"
            });

            pageQuestions.Add(new PageQuestion
            {
                PageValueId = 0,
                QuestionName = "BrandCurrentProductFieldView",
                QuestionOrder = 5,
                QuestionText = T["lblCurrentProductField"],
                isMandatory = true,
                QuestionMandatoryMsgs = "Please select product"
            });

            // Orders 9 to 13 leave a gap after the fixed profile questions at 2 to 5. Only
            // relative order matters, because the page sorts by QuestionOrder.
            if (configurableFields != null)
            {
                if (configurableFields.SelectedYesNo)
                {
                    pageQuestions.Add(new PageQuestion
                    {
                        PageValueId = 0,
                        QuestionName = "UnderAgeVerificationFieldView",
                        QuestionOrder = 9
                    });
                }

                if (configurableFields.SelectedFieldPickList)
                {
                    pageQuestions.Add(new PageQuestion
                    {
                        PageValueId = 0,
                        QuestionName = "ConfigurableF2FieldView",
                        QuestionOrder = 10
                    });
                }

                if (configurableFields.SelectedConfigurableField6)
                {
                    pageQuestions.Add(new PageQuestion
                    {
                        PageValueId = 0,
                        QuestionName = "ConfigurableF6FieldView",
                        QuestionOrder = 11
                    });
                }

                if (configurableFields.SelectedConfigurableField7)
                {
                    pageQuestions.Add(new PageQuestion
                    {
                        PageValueId = 0,
                        QuestionName = "ConfigurableF7FieldView",
                        QuestionOrder = 12
                    });
                }

                if (configurableFields.SelectedConfigurableField8)
                {
                    pageQuestions.Add(new PageQuestion
                    {
                        PageValueId = 0,
                        QuestionName = "ConfigurableF8FieldView",
                        QuestionOrder = 13
                    });
                }
            }

            // The criteria page has no other question, so without SliderFlag it stays empty and
            // CreatePageStructure skips it. For example, with the flag off the built pages are
            // Profile (0), ProposedProduct (1), Product (2) and Conclusion (3), and TotalPages is
            // 4.
            if (_interviewService.CurrentActivityType.SliderFlag)
            {
                pageQuestions.Add(new PageQuestion
                {
                    PageValueId = 1,
                    QuestionName = "CriteriaSlidersFieldView",
                    QuestionText = T["lblCriteriaSectionTitle"],
                    QuestionOrder = 1
                });
            }

            // ProposedProduct and Product are each the only question on their page.
            // CreateCustomPageAsync lets such a view fill the page, and it marks the
            // ProposedProduct page as a key visual page.
            pageQuestions.Add(new PageQuestion
            {
                PageValueId = 2,
                QuestionName = "ProposedProductFieldView",
                QuestionOrder = 1
            });

            pageQuestions.Add(new PageQuestion
            {
                PageValueId = 3,
                QuestionName = "ProductFieldView",
                QuestionOrder = 1
            });

            pageQuestions.Add(new PageQuestion
            {
                PageValueId = 4,
                QuestionName = "SurveyResumeFieldView",
                QuestionOrder = 1
            });

            // Conclusion questions run from order 1 (resume) through 12 (comments). Purchase
            // status is mandatory, so the conclusion page shows the mandatory label.
            pageQuestions.Add(new PageQuestion
            {
                PageValueId = 4,
                QuestionName = "SolvatiaProductFieldView",
                QuestionText = T["lblInterviewConclusionTitle"],
                QuestionOrder = 5,
                isMandatory = true,
                QuestionMandatoryMsgs = "Indicate if product is purchased or not"
            });

            pageQuestions.Add(new PageQuestion
            {
                PageValueId = 4,
                QuestionName = "IncentivesFieldView",
                QuestionText = T["lblIncentiveName"],
                QuestionOrder = 6
            });

            if (configurableFields != null)
            {
                if (configurableFields.SelectedConfigurableField9)
                {
                    pageQuestions.Add(new PageQuestion
                    {
                        PageValueId = 4,
                        QuestionName = "ConfigurableF9FieldView",
                        QuestionOrder = 7
                    });
                }

                if (configurableFields.SelectedConfigurableField10)
                {
                    pageQuestions.Add(new PageQuestion
                    {
                        PageValueId = 4,
                        QuestionName = "ConfigurableF10FieldView",
                        QuestionOrder = 8
                    });
                }

                if (configurableFields.SelectedConfigurableField11)
                {
                    pageQuestions.Add(new PageQuestion
                    {
                        PageValueId = 4,
                        QuestionName = "ConfigurableF11FieldView",
                        QuestionOrder = 9
                    });
                }

                if (configurableFields.SelectedConfigurableField12)
                {
                    pageQuestions.Add(new PageQuestion
                    {
                        PageValueId = 4,
                        QuestionName = "ConfigurableF12FieldView",
                        QuestionOrder = 10
                    });
                }
            }

            // The signature question is added only when the signature-at-end flag is set. Its
            // order 11 places it just before comments.
            if (configurableFields != null && configurableFields.SelectedSignatureFieldEnd)
            {
                pageQuestions.Add(new PageQuestion
                {
                    PageValueId = 4,
                    QuestionName = "SignatureAtEndFieldView",
                    QuestionText = T["SignatureAtStartLabel"],
                    QuestionOrder = 11
                });
            }

            // Comments at order 12 is the last question on the conclusion page in every default
            // configuration.
            pageQuestions.Add(new PageQuestion
            {
                PageValueId = 4,
                QuestionName = "CommentsFieldView",
                QuestionText = T["lblComments"],
                QuestionOrder = 12
            });

            return pageQuestions;
        }

        /// <summary>
        /// Walks the page definitions by Order and turns them into pages with consecutive page ids
        /// starting at 0. Dynamic questionnaire pages can expand to several screens, and empty
        /// static pages produce none.
        /// </summary>
        private async Task CreatePageStructure(PageConfiguration configuration, List<PageValue> pages, List<PageQuestion> pageQuestions)
        {
            TotalPages = configuration.PageCount;
            var pageId = 0;
            // Page ids follow this Order sort, not the Id or PageId values stored on the page
            // definitions.
            foreach (var page in pages.OrderBy(o => o.Order))
            {
                // A questionnaire page produces one page per screen number, and only when the
                // questionnaire has questions and those questions have stored values.
                if (page.isDynamicQuestionary)
                {
                    // A missing DynamicQuestionaryId becomes -1 for the lookup.
                    var dynamicQuestionarieId = _interviewService.CurrentActivityType.DynamicQuestionaryId ?? -1;
                    var dynamicQuestionaries = await _databaseService.GetRepository<DynamicQuestionary>().GetAllAsync(10000, 0, c => c.Id == dynamicQuestionarieId);
                    if (dynamicQuestionaries != null && dynamicQuestionaries.Any())
                    {
                        var questionary = dynamicQuestionaries.FirstOrDefault();
                        dynamicQuestionaries = null;
                        var questions = await _databaseService.GetRepository<Question>().GetAllAsync(10000, 0, c => c.DynamicQuestionaryId == questionary.Id);
                        // DefaultIfEmpty makes this the default value (0) when there are no
                        // questions, so no screen is built in that case.
                        var numberOfScreens = questions.Select(q => q.ScreenNo).DefaultIfEmpty().Max();
                        if (questions != null && questions.Any())
                        {
                            var questionsValues = (await _databaseService.GetRepository<QuestionsValues>().GetAllAsync()).Where(c => questions.Select(d => d.Id).Contains(c.QuestionId));
                            if (questionsValues != null && questionsValues.Any())
                            {
                                var dynamicQuestionAnswers = (await _databaseService.GetRepository<QuestionAnswer>().GetAllAsync()).Where(c => questions.Select(d => d.Id).Contains(c.QuestionId ?? -1));

                                // One page is built for every number from 1 to the highest
                                // ScreenNo, even if some numbers in between have no questions. For
                                // example, ScreenNo values 1 and 3 give three pages.
                                for (int i = 1; i <= numberOfScreens; i++)
                                {
                                    Pages.Add(await CreateCustomPageAsync(pageId, new List<PageQuestion>(), new { questionary, questions, questionsValues, i }));
                                    pageId++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A static page with no questions is skipped and uses no page id, so the ids
                    // that follow stay consecutive.
                    var questions = pageQuestions.Where(q => q.PageValueId == page.Id);
                    if (questions.Any())
                    {
                        Pages.Add(await CreateCustomPageAsync(pageId, questions));
                        pageId++;
                    }
                }
            }
            // From here on, TotalPages counts the built pages. Next treats the page with id
            // TotalPages - 1 as the last page.
            TotalPages = pageId;
        }

        /// <summary>
        /// Builds one page as a two-row grid: row 0 holds the scrollable questions (optionally
        /// inside a blurred frame) and row 1 holds the navigation buttons. The page's binding
        /// context is the shared view model for its kind.
        /// </summary>
        private async Task<InterviewBasePage> CreateCustomPageAsync(int pageId, IEnumerable<PageQuestion> questions, object questionnariePage = null)
        {
            var result = new InterviewBasePage
            {
                ClassId = $"Page{pageId}",
                Title = $"Page {pageId}",
                PageId = pageId,
            };

            // The star row takes all remaining height for the questions, while the auto row sizes
            // to the buttons.
            var content = new Grid
            {
                RowSpacing = 5,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Star),
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Auto,
                    }
                }
            };

            // Platforms other than Android get a 25-unit top margin; Android gets 5 on every side.
            if (Device.RuntimePlatform == Device.Android)
            {
                content.Margin = new Thickness(5, 5, 5, 5);
            }
            else
            {
                content.Margin = new Thickness(5, 25, 5, 5);
            }

            var framecontent = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            var stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // A non-null questionnaire argument marks a dynamic questionnaire screen. In that case
            // the questions parameter is ignored.
            if (questionnariePage != null)
            {
                result.BindingContext = bindingQuestionary;

                // The values are read by reflection using the member names of the anonymous object
                // built in CreatePageStructure. Renaming a member there makes GetProperty return
                // null and this line throw.
                var questionary = questionnariePage.GetType().GetProperty("questionary").GetValue(questionnariePage) as DynamicQuestionary;
                var screenQuestions = questionnariePage.GetType().GetProperty("questions").GetValue(questionnariePage) as IEnumerable<Question>;
                var questionsValues = questionnariePage.GetType().GetProperty("questionsValues").GetValue(questionnariePage) as IEnumerable<QuestionsValues>;
                var i = (int)questionnariePage.GetType().GetProperty("i").GetValue(questionnariePage);

                // The screen number is passed so that ConvertToCustomQuestions can build the
                // question list for that screen. The list is stored under this page id and also
                // rendered by the repeater below.
                var questionsList = bindingQuestionary.ConvertToCustomQuestions(questionary, screenQuestions, questionsValues, i);
                bindingQuestionary.Questions.Add(pageId, questionsList);
                var repeaterViewField = new RepeaterView<QuestionViewModel>
                {
                    Spacing = 0,
                    ItemTemplate = new DataTemplate(() => new QuestionView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Start,
                        Padding = new Thickness(5),
                        Margin = new Thickness(7),
                    }),
                    ItemsSource = questionsList
                };

                framecontent.Content = repeaterViewField;
            }
            else
            {
                result.BindingContext = bindingSurvey;

                // Deleted questions are skipped, and the remaining ones are laid out in
                // QuestionOrder.
                var pageQuestions = questions.Where(q => !q.Delete).OrderBy(q => q.QuestionOrder);
                var dynamicQuestionaries = new List<DQViewModel>();
                bool AreFieldsMandatory = false;
                foreach (var question in pageQuestions)
                {
                    try
                    {
                        // The view is resolved from QuestionName. An unknown name gives null, and
                        // that question is skipped without adding a field entry or affecting the
                        // mandatory label.
                        var view = MapViewService.GetView(question.QuestionName);
                        if (view == null)
                        {
                            continue;
                        }

                        view.IsEnabled = !question.IsReadOnly;
                        // The mandatory hint label at the bottom of the page becomes visible if
                        // any added question is mandatory.
                        AreFieldsMandatory = AreFieldsMandatory || question.isMandatory;
                        // A question whose type has IsDq gets its own DQViewModel as binding
                        // context. These view models are gathered and registered under this page
                        // id after the loop.
                        var questiontype = _questionTypes.FirstOrDefault(q => q.Id == question.QuestionTypeId);
                        if (questiontype != null)
                        {
                            if (questiontype.IsDq.GetValueOrDefault())
                            {
                                var dq = new DQViewModel();
                                dynamicQuestionaries.Add(dq);
                                view.BindingContext = dq;
                                dq.CurrentPageQuestion = question;
                            }
                        }

                        // A product view shares the page with other questions at a fixed height of
                        // 450, or fills the page when it is alone there. When the lone view is
                        // ProposedProductFieldView, the page is flagged as a key visual page.
                        if (question.QuestionName == "ProductFieldView" || question.QuestionName == "ProposedProductFieldView")
                        {
                            // This count includes questions whose view lookup returned null, so an
                            // unmapped question still counts as sharing the page.
                            if (pageQuestions.Count() > 1)
                            {
                                view.HeightRequest = 450;
                            }
                            else
                            {
                                if (question.QuestionName == "ProposedProductFieldView")
                                {
                                    result.IsKeyVisualPage = true;
                                }
                                view.VerticalOptions = LayoutOptions.FillAndExpand;
                            }

                            view.HorizontalOptions = LayoutOptions.FillAndExpand;
                        }

                        // Mandatory is set only on views derived from BaseContentView. Other views
                        // are added without it.
                        if (view is BaseContentView)
                        {
                            (view as BaseContentView).Mandatory = question.isMandatory;
                        }

                        // The question is also recorded with its page id in the shared view model,
                        // so validation can find which fields belong to which page.
                        stack.Children.Add(view);
                        (result.BindingContext as InterviewBaseViewModel).QuestionFields.Add(question, pageId);
                    }
                    catch (Exception e)
                    {
                        // A question that throws while being built is left off the page, and the
                        // remaining questions are still added.
                        System.Diagnostics.Debugger.Break();
                    }
                  
                }

                // DQQuestions is added to only when this page has at least one IsDq question.
                if (dynamicQuestionaries.Any())
                {
                    (result.BindingContext as InterviewBaseViewModel).DQQuestions.Add(pageId, dynamicQuestionaries);
                }

                // The label is always added as the last child and is shown only when the page has
                // a mandatory question.
                var lbl = new Label
                {
                    IsVisible = AreFieldsMandatory,
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["LabelMandatoryStyle"],
                };

                stack.Children.Add(lbl);
                framecontent.Content = stack;
            }

            // The FrameTranslucid preference wraps the questions in an acrylic-blur frame;
            // otherwise the scroll view goes straight into row 0.
            if (Preferences.Get(Constants.FrameTranslucid, false))
            {
                var materialFrame = new MaterialFrame
                {
                    MaterialTheme = MaterialFrame.Theme.AcrylicBlur,
                };

                if (Device.RuntimePlatform == Device.iOS)
                {
                    materialFrame.CornerRadius = 20;
                }

                // Only a theme named dark gets the dark blur. Light and any other value fall to
                // the light blur.
                switch (AppInfo.RequestedTheme.ToString().ToLowerInvariant())
                {
                    case "dark":
                        materialFrame.MaterialBlurStyle = MaterialFrame.BlurStyle.Dark;
                        break;
                    case "light":
                    default:
                        materialFrame.MaterialBlurStyle = MaterialFrame.BlurStyle.Light;
                        break;
                }

                materialFrame.Margin = new Thickness(10);
                materialFrame.Content = framecontent;
                content.Children.Add(materialFrame, 0, 0);
            }
            else
            {
                content.Children.Add(framecontent, 0, 0);
            }

            // The button row has three equal columns: back, cancel and next.
            var buttons = new Grid
            {
                RowSpacing = 1,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    },
                }
            };

            // The first page (id 0) has no back button, so its column stays empty.
            if (pageId > 0)
            {
                var backbutton = new CustomButton
                {
                    Text = T["btnPreviousStep"],
                    Command = BackCommand,
                    CommandParameter = result,
                };

                // The binding has no source, so it resolves against the page's binding context
                // (the shared survey or questionnaire view model). The button is therefore
                // disabled while that view model is busy.
                backbutton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsBusy", converter: new InverseBooleanConverter()));
                buttons.Children.Add(backbutton, 0, 0);
            }

            var cancelbutton = new CustomButton
            {
                Text = T["btnAbortInteraction"],
                Command = CancelInterviewCommand,
                CommandParameter = result,
            };

            cancelbutton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsBusy", converter: new InverseBooleanConverter()));
            buttons.Children.Add(cancelbutton, 1, 0);

            var nextbutton = new CustomButton
            {
                Command = NextCommand,
                Text = T["btnNextStep"],
                CommandParameter = result,
            };

            // The literal text is the initial value. This binding then takes the text from
            // InterviewButtonText on the page's binding context.
            nextbutton.SetBinding(SfButton.TextProperty, "InterviewButtonText");
            nextbutton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsBusy", converter: new InverseBooleanConverter()));
            buttons.Children.Add(nextbutton, 2, 0);

            content.Children.Add(buttons, 0, 1);
            result.Content = content;
            return result;
        }

        /// <summary>
        /// Validates the page passed as the parameter, then either closes the interview early,
        /// moves to the next page, or finishes on the last page. Failed validation leaves the user
        /// on the current page.
        /// </summary>
        private async Task NextCommandExecute(object param)
        {
            try
            {
                IsBusy = true;
                // The work is queued to the main thread and awaited, so IsBusy stays set (and the
                // buttons disabled) until validation and navigation are done.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    if (param is InterviewBasePage)
                    {
                        var currentbinding = (param as InterviewBasePage).BindingContext as ThemableViewModel;
                        // Several pages share one view model, so the total and the current page id
                        // are written into it before validating. This tells it which page's fields
                        // to check.
                        currentbinding.TotalPages = TotalPages;
                        var currentposition = (param as InterviewBasePage).PageId;
                        currentbinding.CurrentPageId = currentposition;
                        // If validation fails, nothing else happens and the page stays on screen.
                        var validated = await currentbinding.ValidateAsync();
                        if (validated)
                        {
                            // An interview that must close ends here: no page is pushed,
                            // NoCaseInterview runs, and the OTP popup opens again for the next
                            // person.
                            if (currentbinding.MustCloseInterview)
                            {
                                await currentbinding.NoCaseInterview();
                                await OnOTPAsync();
                                return;
                            }

                            // For example, with TotalPages 4, pages 0 to 2 move forward and page 3
                            // finishes the interview.
                            if (currentposition < TotalPages - 1)
                            {
                                // OnContinueAsync runs before the next page is pushed, and only
                                // when moving forward.
                                await currentbinding.OnContinueAsync();

                                var nextpage = Pages[++currentposition];
                                if (nextpage is InterviewBasePage)
                                {
                                    // A key visual page with no KeyVisual is skipped unless it is
                                    // the last page. For example, from page 0 with TotalPages 4,
                                    // if page 1 qualifies, page 2 is pushed and its id becomes the
                                    // current position.
                                    if ((nextpage as InterviewBasePage).IsKeyVisualPage && 
                                        (nextpage.BindingContext as InterviewBaseViewModel).KeyVisual == null &&
                                        currentposition < TotalPages - 1)
                                    {
                                        nextpage = Pages[++currentposition];
                                    }
                                }

                                (nextpage.BindingContext as ThemableViewModel).CurrentPageId = currentposition;
                                // A failed push is swallowed after a short delay, leaving the user
                                // on the current page.
                                try
                                {
                                    await App.SurveyNavigationPage.Navigation.PushAsync(nextpage);
                                }
                                catch (Exception e)
                                {
                                    System.Diagnostics.Debugger.Break();
                                    await Task.Delay(200);
                                }
                            }
                            else
                            {
                                // Validating the last page finishes the interview.
                                await this.CloseInterview(currentbinding);
                            }
                        }
                    }
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The work is posted to the main thread and not awaited. This method therefore returns
        /// right away, and the catch below only sees failures that happen while posting.
        /// </summary>
        private async Task CloseInterview(ThemableViewModel currentbinding)
        {
            try
            {
                // The InitialPage pushed first sits above the survey pages while OnFinishAsync
                // runs.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Pre navigation to create mandatory stack
                    await App.SurveyNavigationPage.Navigation.PushAsync(new InitialPage());
                    // Execute finish interview tasks
                    await currentbinding.OnFinishAsync();

                    // Real navigation initial page
                    App.SurveyNavigationPage.Navigation.InsertPageBefore(new InitialPage(), App.SurveyNavigationPage.Navigation.NavigationStack.First());
                    // Popping to root after inserting a second InitialPage leaves it as the only
                    // page. CreateSurveyStructure later inserts the new first survey page before
                    // it and pops again.
                    await App.SurveyNavigationPage.Navigation.PopToRootAsync(false);
                    await _dialogService.ShowMessage(
                        "Current interview is completed. Please process for next interview!",
                        "Interview Completed",
                        "OK");
                    // The rebuild replaces Pages and both shared view models. The previous
                    // interview's pages and fields are therefore dropped before the OTP popup
                    // opens for the next interview.
                    await Task.Delay(200);
                    await CreateSurveyStructure();
                    await this.OnOTPAsync();
                });
            }
            catch (Exception e)
            {
                System.Diagnostics.Debugger.Break();
                await Task.Delay(200);
            }
        }

        /// <summary>
        /// Steps back one page by decrementing the shared view model's page id and popping the
        /// stack. A null parameter does nothing.
        /// </summary>
        private async Task BackCommandExecute(object param)
        {
            try
            {
                IsBusy = true;
                if (param != null)
                {
                    var currentbinding = (param as InterviewBasePage).BindingContext as ThemableViewModel;
                    // The id moves back by one even when Next skipped a key visual page on the way
                    // forward.
                    currentbinding.CurrentPageId--;
                    await App.SurveyNavigationPage.Navigation.PopAsync();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Cancelling is delegated to the survey view model's own command with the current page id,
        /// including on questionnaire screens.
        /// </summary>
        private async Task CancelInterviewCommandExecute(object param)
        {
            try
            {
                IsBusy = true;
                if (param is InterviewBasePage)
                {
                    // Execute is not awaited, so IsBusy is cleared as soon as the cancel has
                    // started.
                    bindingSurvey.CancelInterviewCommand.Execute((param as InterviewBasePage).PageId);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
