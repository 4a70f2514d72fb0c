/*
 * Shows a question field that reacts to an InterviewBaseViewModel set as its binding context,
 * listening for that view model's property changes and updating child controls. Question text
 * longer than 20 characters appears in separate labels, while shorter text becomes the placeholder
 * hint of the entry controls. A mandatory flag marks the country-code pickers. The plain and
 * iOS-suffixed copies of each control are always updated together.
 */
using System.ComponentModel;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurableF10FieldView : ContentView
    {
        public ConfigurableF10FieldView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Subscribes only when the new binding context is an InterviewBaseViewModel; any other
        /// context leaves the view without updates.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var viewModel = this.BindingContext as InterviewBaseViewModel;

            if (viewModel != null)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Reads the current binding context rather than the sender. Control changes are queued
        /// onto the main thread, because UI elements must be changed there.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is InterviewBaseViewModel)
            {
                var viewModel = this.BindingContext as InterviewBaseViewModel;

                Device.BeginInvokeOnMainThread(() =>
                {
                    switch (e.PropertyName)
                    {
                        case nameof(viewModel.QuestionTextConfigurableF10):
                            // Null or empty text changes nothing. For example, a 25-character
                            // question shows both labels, while a 12-character one becomes the
                            // placeholder of all four entries.
                            if (!string.IsNullOrEmpty(viewModel.QuestionTextConfigurableF10))
                            {
                                if (viewModel.QuestionTextConfigurableF10.Length > 20)
                                {
                                    questionLbl.IsVisible = true;
                                    questionLbliOS.IsVisible = true;
                                }
                                else
                                {
                                    entry.ShowHint = true;
                                    entry.Placeholder = viewModel.QuestionTextConfigurableF10;
                                    entryNumeric.ShowHint = true;
                                    entryNumeric.Placeholder = viewModel.QuestionTextConfigurableF10;

                                    entryiOS.ShowHint = true;
                                    entryiOS.Placeholder = viewModel.QuestionTextConfigurableF10;
                                    entryNumericiOS.ShowHint = true;
                                    entryNumericiOS.Placeholder = viewModel.QuestionTextConfigurableF10;
                                }
                            }
                            break;
                        case nameof(viewModel.IsMandatoryConfigurableF10):
                            // A false value leaves any earlier marking in place.
                            if (viewModel.IsMandatoryConfigurableF10)
                            {
                                // Only the country-code picker gets the asterisk.
                                entryCountryCode.MarkMandatory();
                                entryCountryCodeiOS.MarkMandatory();
                            }
                            break;
                    }
                });
            }
        }
    }
}
