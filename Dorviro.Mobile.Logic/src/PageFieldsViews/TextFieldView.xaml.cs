/*
 * Adapts how a question is shown when a DQViewModel binding context raises QuestionText changes:
 * texts longer than 20 characters reveal questionLbl, while shorter ones become the entry's
 * placeholder.
 */
#pragma warning disable 1591

namespace Dorviro.Mobile.Logic.PageFieldsViews {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TextFieldView : ContentView {

        public TextFieldView() {
            this.InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is global::Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.DQViewModel model)
            {
                // Only DQViewModel contexts are observed, so other binding contexts leave the
                // label and placeholder untouched.
                model.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A 25-character text makes questionLbl visible and leaves the placeholder as it was,
            // while a 12-character text sets the placeholder and leaves the label's visibility
            // unchanged.
            if (BindingContext is global::Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.DQViewModel model)
                 if (e.PropertyName == "QuestionText" && !string.IsNullOrEmpty(model.QuestionText))
                    if (model.QuestionText.Length > 20)
                        questionLbl.IsVisible = true;
                    else
                        entry.Placeholder = model.QuestionText;
        }
    }
}
