/*
 * Shows the interview's first-name question text in this entry view, reacting to the view model
 * rather than to a binding. Once the binding context becomes an interview view model, the view
 * listens for its property changes. When the first-name question text changes, long text reveals
 * the separate question label and short text becomes the entry's placeholder.
 */
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;


namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyFirstName : ContentView
    {
        public SurveyFirstName()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Only an interview view model gets the handler; any other binding context is ignored.
            if (BindingContext is InterviewBaseViewModel vm)
            {
                vm.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is InterviewBaseViewModel)
            {
                var viewModel = BindingContext as InterviewBaseViewModel;
                // The name is matched as a literal string, so every other property change passes
                // through untouched.
                if (e.PropertyName == "QuestionValueFirstName")
                {
                    if (!string.IsNullOrEmpty(viewModel.QuestionValueFirstName))
                    {
                        // A 25-character question reveals the label, while a 12-character one
                        // fills the placeholder; null or empty text changes neither.
                        if (viewModel.QuestionValueFirstName.Length > 20)
                        {
                            questionLbl.IsVisible = true;
                        }
                        else
                        {
                            entry.Placeholder = viewModel.QuestionValueFirstName;
                        }
                    }

                }

            }
        }
    }
}
