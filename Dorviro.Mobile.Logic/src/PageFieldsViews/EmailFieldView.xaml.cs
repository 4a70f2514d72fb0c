/*
 * Backs an email entry view by validating the typed text as an email address and setting the
 * entry's error flag. It also watches the bound question view model and places its question text
 * either in a separate label or in the entry's placeholder, depending on the text's length.
 */
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailFieldView : ContentView
    {
        public EmailFieldView()
        {
            InitializeComponent();
            emailEntry.OnTextChange += (text) =>
            {
                // Empty or null text clears the error, so a blank field is never flagged.
                if (string.IsNullOrEmpty(text))
                {
                    emailEntry.HasError = false;
                }
                else
                {
                    emailEntry.HasError = !new EmailAddressAttribute().IsValid(text);
                }
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is DQViewModel qViewModel)
            {
                // Subscribing here lets later QuestionText changes reach
                // ViewModel_PropertyChanged.
                qViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reads the current BindingContext, not sender, for the question text.
            if (BindingContext is DQViewModel qViewModel)
            {
                if(e.PropertyName == nameof(qViewModel.QuestionText))
                    if (!string.IsNullOrEmpty(qViewModel.QuestionText))
                    {
                        // For example, a 25-character question shows questionLbl, while a
                        // 12-character question becomes the placeholder instead.
                        if (qViewModel.QuestionText.Length > 20)
                        {
                            questionLbl.IsVisible = true;
                        }
                        else
                        {
                            emailEntry.Placeholder = qViewModel.QuestionText;
                        }
                    }
            }
        }
    }
}
