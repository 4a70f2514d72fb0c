/*
 * Watches the interview view model bound to this view for changes to the configurable F6 question
 * text, and shows that text either as the entry's placeholder or, when it is long, by making the
 * question label visible and clearing the placeholder. The subscription is made whenever the
 * binding context changes, and control updates run on the main thread.
 */
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurableF6FieldView : ContentView
    {
        public ConfigurableF6FieldView()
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
            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                // Control properties are changed on the main thread because the view model may
                // raise PropertyChanged from another thread.
                Device.BeginInvokeOnMainThread(() =>
                {                    
                    if (e.PropertyName == nameof(viewModel.QuestionTextConfigurableF6) && !string.IsNullOrEmpty(viewModel.QuestionTextConfigurableF6))
                    {
                        // A 25-character text shows the label and empties the placeholder, while a
                        // 12-character text becomes the placeholder.
                        if (viewModel.QuestionTextConfigurableF6.Length > 20)
                        {
                            questionLbl.IsVisible = true;
                            entry.Placeholder = string.Empty;
                        }
                        else
                        {
                            entry.Placeholder = viewModel.QuestionTextConfigurableF6;
                        }
                    }
                });
            }
        }
    }
}
