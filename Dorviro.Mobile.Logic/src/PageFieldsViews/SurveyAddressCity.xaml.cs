/*
 * Watches the bound interview view model and updates the city field when the city answer changes.
 * A value longer than 20 characters shows the question label, and a shorter non-empty value
 * becomes the entry's placeholder.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using System.ComponentModel;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyAddressCity
    {
        public SurveyAddressCity()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                // The handler is attached only when the new context is an InterviewBaseViewModel;
                // other contexts get no updates.
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is InterviewBaseViewModel)
            {
                InterviewBaseViewModel viewModel = BindingContext as InterviewBaseViewModel;

                // Compares the raw property name, so renaming the view-model property silently
                // stops these updates.
                if (e.PropertyName == "QuestionValueAddressCity")
                {
                    // A null or empty answer leaves the label and placeholder as they were.
                    if (!string.IsNullOrEmpty(viewModel.QuestionValueAddressCity))
                    {
                        // For example, a 24-character city shows the label and keeps the old
                        // placeholder, while "Lyon" becomes the placeholder.
                        if ((viewModel.QuestionValueAddressCity.Length) > 20)
                        {
                            questionLbl.IsVisible = true;
                        }
                        else
                        {
                            entry.Placeholder = viewModel.QuestionValueAddressCity;
                        }
                    }
                }
            }
        }
    }
}
