/*
 * Keeps a question label and a dropdown placeholder in step with an InterviewBaseViewModel's
 * QuestionTextConfigurableF12 property. When that property changes to a non-empty value, the text
 * either becomes the placeholder of both dropdowns or, if it is long, shows both question labels
 * and uses a translated placeholder instead.
 */
namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    using Xamarin.Forms;
    using System.ComponentModel;
    using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;

    public partial class ConfigurableF12FieldView : ContentView
    {
        public ConfigurableF12FieldView()
        {
            this.InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Subscribes whenever the binding context becomes an InterviewBaseViewModel.
            if (this.BindingContext is InterviewBaseViewModel viewModel)
            {
                viewModel.PropertyChanged += this.ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.BindingContext is InterviewBaseViewModel viewModel)
            {
                // Control updates are queued onto the main thread, so PropertyChanged may be
                // raised from any thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Null or empty text leaves all four controls unchanged.
                    if (e.PropertyName == nameof(viewModel.QuestionTextConfigurableF12) && !string.IsNullOrEmpty(viewModel.QuestionTextConfigurableF12))
                    {
                        // A 25-character text shows both labels and uses the "phSelectAValue"
                        // translation; a 20-character text becomes the placeholder itself, and
                        // label visibility is left as it was.
                        if (viewModel.QuestionTextConfigurableF12.Length > 20)
                        {
                            this.questionLbl.IsVisible = true;
                            this.dropdown.Placeholder = viewModel.T["phSelectAValue"];

                            this.questionLbliOS.IsVisible = true;
                            this.dropdowniOS.Placeholder = viewModel.T["phSelectAValue"];
                        }
                        else
                        {
                            this.dropdown.Placeholder = viewModel.QuestionTextConfigurableF12;
                            this.dropdowniOS.Placeholder = viewModel.QuestionTextConfigurableF12;
                        }
                    }
                });
            }
        }
    }
}
