/*
 * Keeps this field's controls in step with the bound interview view model. When the binding
 * context becomes an InterviewBaseViewModel, the view listens to its property changes. A question
 * text update either shows the question labels or becomes the entries' placeholder, and the
 * mandatory flag marks the country-code entries. Changes to other properties are ignored.
 */
using System.ComponentModel;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurableF11FieldView : ContentView
    {
        public ConfigurableF11FieldView() 
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other kind of binding context attaches no handler, so the controls keep their
            // XAML state.
            if (this.BindingContext is InterviewBaseViewModel viewModel) viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.BindingContext is InterviewBaseViewModel viewModel)
            {
                // Control updates are queued to the main thread, whichever thread raised the
                // change.
                Device.BeginInvokeOnMainThread(() =>
                {
                    switch (e.PropertyName)
                    {
                        case nameof(viewModel.QuestionTextConfigurableF11):
                            // A null or empty question text leaves every control unchanged.
                            if (string.IsNullOrEmpty(viewModel.QuestionTextConfigurableF11)) break;

                            // Text over 20 characters, for example 25, shows the question labels.
                            // Text of 20 or fewer, for example 12, becomes the hint in all four
                            // entries.
                            if(viewModel.QuestionTextConfigurableF11.Length > 20)
                            {
                                questionLbl.IsVisible = questionLbliOS.IsVisible = true;
                            }
                            else
                            {
                                entry.ShowHint = true;
                                entry.Placeholder = viewModel.QuestionTextConfigurableF11;

                                entryNumeric.ShowHint = true;
                                entryNumeric.Placeholder = viewModel.QuestionTextConfigurableF11;

                                entryiOS.ShowHint = true;
                                entryiOS.Placeholder = viewModel.QuestionTextConfigurableF11;

                                entryNumericiOS.ShowHint = true;
                                entryNumericiOS.Placeholder = viewModel.QuestionTextConfigurableF11;
                            }
                            
                            break;

                        case nameof(viewModel.IsMandatoryConfigurableF11):
                            // A false flag does nothing, so an earlier mark is not removed here.
                            if (viewModel.IsMandatoryConfigurableF11)
                            {
                                entryCountryCode.MarkMandatory();
                                entryCountryCodeiOS.MarkMandatory();
                            }
                                
                            break;
                    }
                });
            }
        }
    }
}
