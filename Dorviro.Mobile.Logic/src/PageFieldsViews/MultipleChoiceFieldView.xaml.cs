/*
 * Shows the multiple-choice control or an error label depending on whether the bound view model's
 * answer options have any entries. The check runs each time that view model reports a change to
 * its options property.
 */
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleChoiceFieldView : ContentView
    {
        public MultipleChoiceFieldView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Only a DQViewModel binding context gets a handler; any other context leaves the view
            // as it is.
            var viewModel = BindingContext as DQViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is DQViewModel)
            {
                DQViewModel model = BindingContext as DQViewModel;
                // Other property changes are ignored. A null or empty options list hides the
                // control and shows the error and question labels.
                if (e.PropertyName == "OptionsMultipleAnswers")
                {
                    if (model.OptionsMultipleAnswers == null || model.OptionsMultipleAnswers.Count == 0)
                    {
                        multpleChoiceControl.IsVisible = false;
                        errorLbl.IsVisible = true;
                        questionLbl.IsVisible = true;
                        
                        return;
                    }
                    // questionLbl keeps whatever visibility it already had.
                    multpleChoiceControl.IsVisible = true;
                    errorLbl.IsVisible = false;
                }
            }
        }
    }
}
