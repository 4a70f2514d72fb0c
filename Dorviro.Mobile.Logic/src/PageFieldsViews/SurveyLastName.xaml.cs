/*
 * Sets the hint for a last-name entry from the interview view model's last-name question text,
 * subscribing to the view model's property changes once it becomes the binding context and
 * reacting only to that property.
 */
using System.ComponentModel;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyLastName : ContentView
    {
       
        public SurveyLastName() {
            InitializeComponent();           
        }
      
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context attaches no handler.
            var interviewBaseViewModel = BindingContext as InterviewBaseViewModel;
            if (interviewBaseViewModel != null)
                interviewBaseViewModel.PropertyChanged += ViewModel_PropertyChanged;

           
        }
      
        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is InterviewBaseViewModel)
            {
                var interviewBaseViewModel = BindingContext as InterviewBaseViewModel;

                // Null or empty text changes nothing.
                if (e.PropertyName == "QuestionValueLastName" && !string.IsNullOrEmpty(interviewBaseViewModel.QuestionValueLastName))
                {
                    // Text over 20 characters reveals the separate question label instead; 20 or
                    // fewer, such as a 12-character question, becomes the entry placeholder.
                    if (interviewBaseViewModel.QuestionValueLastName.Length > 20)
                        questionLbl.IsVisible = true;
                    else
                        entry.Placeholder = interviewBaseViewModel.QuestionValueLastName;
                }
            }
        } 
    }
}
