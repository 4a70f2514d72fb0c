/*
 * Shows or hides the multiple-choice control and an error label whenever the bound DQViewModel
 * reports a change to OptionsMultipleAnswers, showing the error when the options are null or
 * empty.
 */
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleAnswersFieldView : ContentView
    {
        public MultipleAnswersFieldView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is DQViewModel dQViewModel)
            {
                // The handler is attached here, so visibility only reacts to later change
                // notifications and does not reflect the options already present when the binding
                // context is set.
                dQViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is DQViewModel dQViewModel)
            {
                if (e.PropertyName == "OptionsMultipleAnswers")
                {
                    if (dQViewModel.OptionsMultipleAnswers == null || dQViewModel.OptionsMultipleAnswers.Count == 0)
                    {
                        multpleChoiceControl.IsVisible = false;
                        errorLbl.IsVisible = true;
                        // The question label is made visible only in this empty case, and the
                        // non-empty branch leaves it as it was.
                        questionLbl.IsVisible = true;
                    }
                    else
                    {
                        multpleChoiceControl.IsVisible = true;
                        errorLbl.IsVisible = false;
                    }
                }
            }
        }
    }
}
