/*
 * Keeps a field view's labels and entries in step with an interview view model. When the binding
 * context becomes an InterviewBaseViewModel, the view subscribes to its PropertyChanged event. The
 * handler reacts on the main thread to two property names. Long question text reveals separate
 * labels, short text becomes the hint of four entries, and a true mandatory flag marks the two
 * country-code entries.
 */
using System.ComponentModel;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurableF9FieldView : ContentView
    {
        public ConfigurableF9FieldView()
        {
            InitializeComponent();

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Only a context of this type is subscribed; null or any other type gets no updates.
            if (this.BindingContext is InterviewBaseViewModel viewModel)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reads the current BindingContext rather than the sender, so values come from
            // whatever context is bound when the event arrives.
            if (this.BindingContext is InterviewBaseViewModel viewModel)
            {
                // This is so the main thread will update the UI correctly.
                Device.BeginInvokeOnMainThread(() =>
                {
                    switch (e.PropertyName)
                    {
                        case nameof(viewModel.QuestionTextConfigurableF9):
                            // Null or empty text changes nothing, so earlier labels or hints stay
                            // as they were.
                            if (!string.IsNullOrEmpty(viewModel.QuestionTextConfigurableF9))
                            {
                                // A 21-character question shows both labels, while a 12-character
                                // one becomes the placeholder. Labels are only ever made visible
                                // here, never hidden again.
                                if (viewModel.QuestionTextConfigurableF9.Length > 20)
                                {
                                    this.questionLbl.IsVisible = true;
                                    this.questionLbliOS.IsVisible = true;
                                }
                                else
                                {
                                    // Plain and numeric entries in both variants get the same
                                    // hint, so whichever one is displayed shows the question.
                                    this.entry.ShowHint = true;
                                    this.entry.Placeholder = viewModel.QuestionTextConfigurableF9;

                                    this.entryNumeric.ShowHint = true;
                                    this.entryNumeric.Placeholder = viewModel.QuestionTextConfigurableF9;

                                    this.entryiOS.ShowHint = true;
                                    this.entryiOS.Placeholder = viewModel.QuestionTextConfigurableF9;

                                    this.entryNumericiOS.ShowHint = true;
                                    this.entryNumericiOS.Placeholder = viewModel.QuestionTextConfigurableF9;
                                }

                            }
                            break;

                        case nameof(viewModel.IsMandatoryConfigurableF9):
                            // A false value does nothing, so nothing is unmarked here.
                            if (viewModel.IsMandatoryConfigurableF9)
                            {
                                // The star is added once to the current text and never removed, so
                                // "Country code" becomes "Country code*".
                                this.entryCountryCode.MarkMandatory();
                                this.entryCountryCodeiOS.MarkMandatory();
                            }
                            break;

                    }

                });
            }

            
        }
    }
}
