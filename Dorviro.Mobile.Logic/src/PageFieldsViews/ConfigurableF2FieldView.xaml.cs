/*
 * Shows a question as a dropdown whose look follows an interview view model. When a view model
 * becomes the binding context, the view subscribes to its PropertyChanged event. The handler
 * re-reads the binding context and applies changes on the main thread, reacting to only two
 * property names.
 */
using System.ComponentModel;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurableF2FieldView : ContentView
    {
        public ConfigurableF2FieldView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Only an InterviewBaseViewModel context is subscribed; any other context leaves the
            // view unaffected by later property changes.
            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                // Label and dropdown updates are posted to the main thread, where Xamarin.Forms
                // requires UI changes.
                Device.BeginInvokeOnMainThread(() =>
                {
                    switch (e.PropertyName)
                    {
                        case "QuestionTextConfigurableF2":
                            if (!string.IsNullOrEmpty(viewModel.QuestionTextConfigurableF2))
                            {
                                // For example, a 25-character question is shown in full by
                                // questionLbl, with a translated generic placeholder, while a
                                // 12-character question becomes the placeholder itself.
                                if (viewModel.QuestionTextConfigurableF2.Length > 20)
                                {
                                    questionLbl.IsVisible = true;
                                    dropdown.Placeholder = viewModel.T["phSelectAValue"];
                                }
                                else
                                {
                                    dropdown.Placeholder = viewModel.QuestionTextConfigurableF2;
                                }
                            }
                            break;
                        case "ValuesPickList":
                            // A null or empty list hides the dropdown and shows the error and
                            // question labels instead.
                            if (viewModel.ValuesPickList != null && viewModel.ValuesPickList.Count != 0)
                            {
                                dropdown.IsVisible = true;
                                errorLbl.IsVisible = false;
                            }
                            else
                            {
                                dropdown.IsVisible = false;
                                errorLbl.IsVisible = true;
                                questionLbl.IsVisible = true;
                            }
                            break;
                    }
                });
            }
        }
    }
}
