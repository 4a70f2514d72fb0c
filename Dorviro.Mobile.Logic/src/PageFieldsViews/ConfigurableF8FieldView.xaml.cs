/*
 * Keeps a question label and an entry in step with an interview view model's configurable question
 * text. When the binding context becomes an InterviewBaseViewModel, the view subscribes to its
 * PropertyChanged event. Each change to that text then decides whether the text shows as a
 * separate label or as the entry's placeholder.
 */
using System.ComponentModel;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurableF8FieldView : ContentView
    {
        // Constructors
        // -------------------------------------------------------------
        public ConfigurableF8FieldView()
        {
            InitializeComponent();
        }

        // Overrides
        // -------------------------------------------------------------

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Only an InterviewBaseViewModel context is subscribed; any other context leaves the
            // view as it is.
            if (BindingContext is InterviewBaseViewModel vm)
            {
                vm.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        // Private Methods
        // -------------------------------------------------------------

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                // Property changes may be raised off the UI thread, so the label and entry updates
                // are queued onto the main thread.
                Device.BeginInvokeOnMainThread(() => 
                {
                    // Null or empty text is skipped, so the label and placeholder keep their
                    // previous state.
                    if(e.PropertyName == nameof(viewModel.QuestionTextConfigurableF8) && !string.IsNullOrEmpty(viewModel.QuestionTextConfigurableF8))
                    {
                        // A 25-character question shows the label and clears the placeholder,
                        // while one of 20 characters or fewer becomes the placeholder. This method
                        // never hides the label again.
                        if(viewModel.QuestionTextConfigurableF8.Length>20)
                        {
                            questionLbl.IsVisible = true;
                            entry.Placeholder = string.Empty;
                        }
                        else
                        {
                            entry.Placeholder = viewModel.QuestionTextConfigurableF8;
                        }
                    }
                    
                });
            }
        }
    }
}
