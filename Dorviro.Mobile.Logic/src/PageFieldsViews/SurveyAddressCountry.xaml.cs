/*
 * Shows or hides the controls of a country question in an interview, based on the view model's
 * question text and country list. Once an InterviewBaseViewModel is set as the binding context,
 * the view listens to its property changes and updates its controls.
 */
using System.ComponentModel;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyAddressCountry : ContentView
    {
        public SurveyAddressCountry()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler reads the current BindingContext rather than sender, so a notification
            // from any model still acts on the values of the model bound now.
            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                switch (e.PropertyName)
                {
                    case nameof(InterviewBaseViewModel.QuestionValueAddressCountry):
                        // Null or empty question text changes nothing.
                        if (!string.IsNullOrEmpty(viewModel.QuestionValueAddressCountry))
                        {
                            // Text over 20 characters shows the question label instead of the
                            // placeholder: 25 characters makes questionLbl visible, while 12
                            // characters becomes the placeholder.
                            if (viewModel.QuestionValueAddressCountry.Length > 20)
                            {
                                questionLbl.IsVisible = true;
                            }
                            else
                            {
                                entryCountries.Placeholder = viewModel.QuestionValueAddressCountry;
                            }
                        }

                        break;

                    case nameof(InterviewBaseViewModel.CountryList):
                        if (viewModel.CountryList == null || viewModel.CountryList.Count == 0)
                        {
                            entryCountries.IsVisible = false;
                            errorLbl.IsVisible = true;
                            questionLbl.IsVisible = true;
                        }
                        else
                        {
                            // A non-empty list leaves questionLbl as the earlier cases set it.
                            entryCountries.IsVisible = true;
                            errorLbl.IsVisible = false;
                        }

                        break;
                }
            }
        }
    }
}
