/*
 * Drives a yes/no question view from a DQViewModel set as its binding context. On each context
 * change it subscribes to the model's PropertyChanged event. The handler then adjusts questionLbl,
 * yesnoCbx and errorLbl whenever QuestionText or OptionsYesNo is raised.
 */
using System.Linq;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YesNoFieldView : ContentView
    {
        public YesNoFieldView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context of any other type gives null, so no handler is attached.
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
                // The handler reads the current binding context rather than the sender.
                var viewModel = BindingContext as DQViewModel;

                switch (e.PropertyName)
                {
                    case "QuestionText":

                        if (string.IsNullOrEmpty(viewModel.QuestionText))
                        {
                            break;
                        }

                        // A 25-character question shows questionLbl, while a 12-character one
                        // becomes the picker placeholder instead.
                        if (viewModel.QuestionText.Length > 20)
                        {
                            questionLbl.IsVisible = true;
                        }
                        else
                        {
                            yesnoCbx.Placeholder = viewModel.QuestionText;
                        }

                        break;
                    case "OptionsYesNo":

                        // A null list, or any null or empty entry, hides the picker and shows the
                        // error; an empty list passes, since Any returns false.
                        if (viewModel.OptionsYesNo == null || viewModel.OptionsYesNo.Any(x => string.IsNullOrEmpty(x)))
                        {
                            yesnoCbx.IsVisible = false;
                            errorLbl.IsVisible = true;
                            questionLbl.IsVisible = true;
                        }
                        else
                        {
                            yesnoCbx.IsVisible = true;
                            errorLbl.IsVisible = false;
                        }

                        break;
                }
            }
        }
    }
}
