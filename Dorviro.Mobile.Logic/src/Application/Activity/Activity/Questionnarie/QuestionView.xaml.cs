/*
 * Builds the input UI for one questionnaire question at runtime, from the QuestionViewModel set as
 * this view's binding context. OnBindingContextChanged hands the view model to CreateQuestion.
 * CreateQuestion picks a control by the QuestionType string, binds its value two-way to
 * AnswerValue and returns a StackLayout that is appended to the XAML-declared stackLayout. For
 * "Conditional" questions, CreateQuestion calls itself for the two follow-up questions and shows
 * one of them depending on a Yes/No choice. The only shared state is _textColor, which every
 * CreateQuestion call, nested ones included, reassigns from app resources.
 */
using System;
using System.Collections.Generic;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Infrastructure.Converters;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Logic.Application.Helpers;
using System.Globalization;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Syncfusion.XForms.ComboBox;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Questionnarie
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionView : ContentView
    {
        /// <summary>
        /// Text and theme colour shared by every control built in CreateQuestion; nested calls for
        /// conditional follow-ups overwrite it with the same resource value.
        /// </summary>
        private Color _textColor;

        public QuestionView()
        {
            // Creates stackLayout from the XAML, which OnBindingContextChanged later fills.
            InitializeComponent();
        }

        /// <summary>
        /// Runs whenever BindingContext is assigned or inherited; the generated controls are only
        /// added once a QuestionViewModel arrives.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null or non-QuestionViewModel context adds nothing. Nothing is removed from
            // stackLayout here, so each new QuestionViewModel context appends another question
            // block.
            if (BindingContext is QuestionViewModel question)
            {
                stackLayout.Children.Add(CreateQuestion(question));
            }
        }

        /// <summary>
        /// Returns a layout whose bindings use the path "AnswerValue" with no explicit source, so
        /// they resolve against whatever BindingContext the returned view inherits or is given.
        /// Types matching no case yield an empty StackLayout.
        /// </summary>
        private View CreateQuestion(QuestionViewModel question)
        {

            try
            {
                // The resource value is turned into a string and parsed as a hex colour, so the
                // TextColor resource must be in a form Color.FromHex accepts.
                _textColor = Color.FromHex(Helpers.Resources.GetResourceValue(Constants.TextColor).ToString());

                var content = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };

                // Shared by most cases, either added above the input or replaced by a placeholder.
                // Several cases read title.Text.Length, so QuestionValue must be non-null for
                // them.
                var title = new CustomLabel()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    TextColor = _textColor,
                    Text = question.QuestionValue
                };

                // Blank types fall back to a plain text entry, and the fallback is written back
                // into the view model itself.
                if (string.IsNullOrWhiteSpace(question.QuestionType))
                {
                    question.QuestionType = "Text";
                }

                switch (question.QuestionType)
                {
                    case "Yes/No":
                        // Both option texts must be present; otherwise the error branch below
                        // shows the title with an "Error" label and binds no input.
                        if (question.OptionOne != null && question.OptionTwo != null)
                        {
                            var answers = new[]
                            {
                                question.OptionOne.Trim(),
                                question.OptionTwo.Trim()
                            };

                            var yesno = new CustomAutocomplete
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.Center,
                                Mandatory = false,
                                IsEditable = false,
                                DataSource = answers,
                                ThemeColor = _textColor,

                            };
                            yesno.SetBinding(CustomAutocomplete.SelectedItemProperty, "AnswerValue",
                                BindingMode.TwoWay);
                            // Long titles get their own label, and short ones become the
                            // placeholder inside the control. A 25-character question shows as a
                            // separate label, and a 12-character one appears only as the
                            // placeholder. The same 20-character rule is repeated for date,
                            // drop-down, e-mail, text and numeric inputs.
                            if (title.Text.Length > 20)
                            {
                                content.Children.Add(title);
                            }
                            else
                            {
                                yesno.Placeholder = question.QuestionValue;
                            }

                            content.Children.Add(yesno);
                        }
                        else
                        {
                            var errorLabel = new CustomLabel()
                            {
                                Text = "Error",
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                TextColor = _textColor
                            };
                            content.Children.Add(title);
                            content.Children.Add(errorLabel);
                        }

                        break;
                    case "Conditional":

                        // Recursive calls build the follow-ups before any answer is chosen, so
                        // both ResponseQuestion1 and ResponseQuestion2 must be non-null. Reading
                        // QuestionType on a null follow-up throws.
                        var Response1 = CreateQuestion(question.ResponseQuestion1);
                        var Response2 = CreateQuestion(question.ResponseQuestion2);
                        // Each follow-up binds to its own question, not to the conditional one.
                        Response1.BindingContext = question.ResponseQuestion1;
                        Response2.BindingContext = question.ResponseQuestion2;

                        // Both follow-ups start hidden, and neither is in the layout until the
                        // first selection.
                        Response2.IsVisible = Response1.IsVisible = false;

                        var label = new CustomLabel()
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Text = question.QuestionValue
                        };

                        // Fixed choices, independent of OptionOne and OptionTwo. This picker has
                        // no binding, so the answer is written to AnswerValue only in the handler
                        // below, and a stored answer is not shown as a preselection.
                        var answs = new[]
                        {
                            @"Yes",
                            @"No"
                        };

                        var yesAutoComplete = new CustomAutocomplete
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Mandatory = false,
                            IsEditable = false,
                            DataSource = answs,
                            ThemeColor = _textColor,
                            WidthRequest = 100
                        };

                        // Follow-ups are appended to content the first time they are needed and
                        // then only toggled. Because of this, their order in the layout follows
                        // the order of the picks: choosing "No" and later "Yes" places Response2
                        // above Response1.
                        yesAutoComplete.OnSelectionChange += o =>
                        {
                            question.AnswerValue = (string) yesAutoComplete.SelectedItem;

                            // The comparison is case-sensitive against the literal "Yes"; any
                            // other value takes the "No" path.
                            if (question.AnswerValue.Equals("Yes"))
                            {
                                Response1.IsVisible = true;
                                if (!content.Children.Contains(Response1))
                                {
                                    content.Children.Add(Response1);
                                }

                            }
                            else
                            {
                                Response1.IsVisible = false;
                                if (!content.Children.Contains(Response2))
                                {
                                    content.Children.Add(Response2);
                                }

                            }

                            // Keeps exactly one follow-up visible after any selection.
                            Response2.IsVisible = !Response1.IsVisible;
                        };

                        content.Children.Add(label);
                        content.Children.Add(yesAutoComplete);

                        break;
                    case "Slider":

                        // A missing or non-numeric answer leaves result at 0: "3" gives 3, and
                        // "abc" or null gives 0.
                        int.TryParse(question.AnswerValue, out int result);

                        var slider = new DiscreteSlider()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HeightRequest = 40,
                            Maximum = 5,
                            Value = result
                        };
                        // Once the binding resolves against the context, the two-way binding
                        // drives the value through StringToIntConverter, replacing the Value set
                        // from the parsed result.
                        slider.SetBinding(DiscreteSlider.ValueProperty, "AnswerValue", converter: new StringToIntConverter(),
                            mode: BindingMode.TwoWay);

                        content.Children.Add(title);
                        content.Children.Add(slider);

                        break;

                    case "Date Picker":
                        // Default used when no stored answer exists.
                        var date = DateTimeOffset.Now;

                        try
                        {
                            GeneralSettings settings = App.Configuration;


                            // Used only when the configured DateFormat is none of US, UK or SO.
                            string format = "MM/DD/yyyy";

                            switch (settings.DateFormat)
                            {
                                case DateFormat.US:
                                    format = "MM/dd/yyyy";
                                    break;
                                case DateFormat.UK:
                                    format = "dd/MM/yyyy";
                                    break;
                                case DateFormat.SO:
                                    format = "yyyy/MM/dd";
                                    break;
                            }


                            // On a failed parse, TryParseExact sets date to
                            // default(DateTimeOffset), not to the current time. The stored string
                            // must match the configured format exactly, for example day first
                            // under UK.
                            DateTimeOffset.TryParseExact(question.AnswerValue, format, CultureInfo.InvariantCulture,
                                    DateTimeStyles.None, out date
                                );
                        }
                        catch
                        {
                            // ignored
                        }


                        var customDateEntry = new CustomDateEntry()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Center,
                            Date = !string.IsNullOrWhiteSpace(question.AnswerValue) ? date : DateTimeOffset.Now,
                            TextColor = _textColor,
                            DisableText = false
                        };

                        if (title.Text.Length > 20)
                        {
                            content.Children.Add(title);
                        }
                        else
                        {
                            customDateEntry.Placeholder = question.QuestionValue;
                        }

                        // After the binding is applied, reading and writing AnswerValue is left to
                        // DateTimeOffsetStringConverter, which is independent of the format chosen
                        // above.
                        customDateEntry.SetBinding(CustomDateEntry.DateProperty, "AnswerValue",
                            converter: new DateTimeOffsetStringConverter(), mode: BindingMode.TwoWay);
                        content.Children.Add(customDateEntry);

                        break;

                    case "Drop down":

                        var dDatasource = new List<string>();

                        // Copies the options into a new list; a null ListDropDown makes AddRange
                        // throw.
                        dDatasource.AddRange(question.ListDropDown);

                        var dropDown = new CustomAutocomplete
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Center,
                            Mandatory = false,
                            IsEditable = false,
                            DataSource = dDatasource,
                            ThemeColor = _textColor,

                        };

                        dropDown.SetBinding(CustomAutocomplete.SelectedItemProperty, "AnswerValue",
                            BindingMode.TwoWay);
                        if (title.Text.Length > 20)
                        {
                            content.Children.Add(title);
                        }
                        else
                        {
                            dropDown.Placeholder = question.QuestionValue;
                        }

                        content.Children.Add(dropDown);

                        break;

                    case "E-mail":

                        var emailEntry = new CustomEntry()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Center,
                            ErrorText = @"Invalid email",
                            TextColor = _textColor
                        };

                        // The error state only marks the entry. The two-way binding still writes
                        // invalid text to AnswerValue.
                        emailEntry.OnTextChange += text =>
                        {
                            // An empty field is not shown as an error.
                            if (string.IsNullOrEmpty(text))
                            {
                                emailEntry.HasError = false;
                                return;
                            }

                            var emailValidator = new EmailAddressAttribute();
                            // Validation uses the DataAnnotations email rule and runs on every
                            // text change.
                            emailEntry.HasError = !emailValidator.IsValid(text);
                        };

                        emailEntry.SetBinding(CustomEntry.TextProperty, "AnswerValue", BindingMode.TwoWay);

                        if (title.Text.Length > 20)
                        {
                            content.Children.Add(title);
                        }
                        else
                        {
                            emailEntry.Placeholder = question.QuestionValue;
                        }

                        content.Children.Add(emailEntry);

                        break;

                    case "Text":
                        var txtEntry = new CustomEntry()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Center,
                            TextColor = _textColor
                        };
                        txtEntry.SetBinding(CustomEntry.TextProperty, "AnswerValue", BindingMode.TwoWay);

                        if (title.Text.Length > 20)
                        {
                            content.Children.Add(title);
                        }
                        else
                        {
                            txtEntry.Placeholder = question.QuestionValue;
                        }

                        content.Children.Add(txtEntry);

                        break;


                    case "Signature":

                        // The title is always shown as its own label here, since this control has
                        // no placeholder.
                        var signatureControl = new SignatureControl()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 300
                        };
                        signatureControl.SetBinding(SignatureControl.SignatureProperty, "AnswerValue",
                            BindingMode.TwoWay);

                        content.Children.Add(title);
                        content.Children.Add(signatureControl);

                        break;

                    case "Numeric":

                        var numericEntry = new CustomNumericEntry
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Center,
                            TextColor = _textColor
                        };

                        // The value crosses StringToIntConverter in both directions, so
                        // AnswerValue holds the number as a string.
                        numericEntry.SetBinding(CustomNumericEntry.ValueProperty, "AnswerValue",
                             converter: new StringToIntConverter(), mode: BindingMode.TwoWay);
                        if (title.Text.Length > 20)
                        {
                            content.Children.Add(title);
                        }
                        else
                        {
                            numericEntry.Placeholder = question.QuestionValue;
                        }

                        content.Children.Add(numericEntry);

                        break;


                    case "Multiple answers":

                        // Options are trimmed before display. The current selection is exchanged
                        // with AnswerValue through SelectedProperty.
                        var checks = new MultipleChiceControl(question.ListDropDown.Select(o => o.Trim()), true);

                        checks.SetBinding(MultipleChiceControl.SelectedProperty, "AnswerValue", BindingMode.TwoWay);

                        content.Children.Add(title);
                        content.Children.Add(checks);

                        break;

                }

                // The caller, not this method, decides where the layout is attached, and that
                // placement determines which binding context the "AnswerValue" bindings use.
                return content;
            }
            catch (Exception)
            {
                // Any failure, such as a null option list or follow-up question, is rethrown
                // unchanged to OnBindingContextChanged, so no partial layout is added.
                throw;
            }
        }
    }
}
