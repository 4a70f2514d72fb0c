/*
 * Email input view for an interview survey: it marks the entry as having an error while its text
 * fails email-format validation, and watches the bound interview view model so the question text
 * becomes either the entry's placeholder or a visible question label.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyEmail : ContentView
    {
        public SurveyEmail()
        {
            InitializeComponent();

            // Empty text clears the error flag, so a blank field is never marked invalid; any
            // other text is checked against the data-annotations email rule on each change.
            entryEmail.OnTextChange += (text) =>
            {
                if (!string.IsNullOrEmpty(text))
                {
                    entryEmail.HasError = !new EmailAddressAttribute().IsValid(text);
                }
                else
                {
                    entryEmail.HasError = false;
                }
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is InterviewBaseViewModel vm)
                vm.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is InterviewBaseViewModel vm)
                if (e.PropertyName == nameof(vm.QuestionValueSurveyEmail))
                    if (!string.IsNullOrEmpty(vm.QuestionValueSurveyEmail))
                        if (vm.QuestionValueSurveyEmail.Length > 20)
                            questionLbl.IsVisible = true;
                        else
                            entryEmail.Placeholder = vm.QuestionValueSurveyEmail;
        }
    }
}
