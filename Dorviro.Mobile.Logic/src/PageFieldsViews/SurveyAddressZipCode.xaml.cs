/*
 * Reacts to changes on an InterviewBaseViewModel used as the binding context, watching only the
 * zip-code question text. When that text changes and is non-empty, it becomes the entry's
 * placeholder, or, if longer than 20 characters, the label is made visible instead.
 */
using System.ComponentModel;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyAddressZipCode : ContentView
    {
        public SurveyAddressZipCode()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                // A handler is added on each change to such a view model.
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is InterviewBaseViewModel)
            {
                var viewModel = BindingContext as InterviewBaseViewModel;
                // Other property notifications are ignored.
                if (e.PropertyName == nameof(viewModel.QuestionValueAddressZipCode))
                {
                    // Null or empty text leaves the placeholder and label as they were.
                    if (!string.IsNullOrEmpty(viewModel.QuestionValueAddressZipCode))
                    {
                        // For example, 21 characters shows the label, while 20 sets the
                        // placeholder.
                        if (viewModel.QuestionValueAddressZipCode.Length > 20)
                        {
                            questionLbl.IsVisible = true;
                        }
                        else
                        {
                            entry.Placeholder = viewModel.QuestionValueAddressZipCode;
                        }
                    }
                }


            }

        }
    }
}
