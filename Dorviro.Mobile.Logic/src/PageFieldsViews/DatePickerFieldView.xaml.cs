/*
 * Shows the bound view model's question text on this date picker, reacting to each QuestionText
 * change that the view model reports.
 */
using Xamarin.Forms;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using System.ComponentModel;

namespace Dorviro.Mobile.Logic.PageFieldsViews {
    public partial class DatePickerFieldView : ContentView {
        public DatePickerFieldView() {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            // Any other context type casts to null, so no handler is attached.
            var viewModel = BindingContext as DQViewModel;
            if (viewModel != null) {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (this.BindingContext is DQViewModel) {
                var ctx = this.BindingContext as DQViewModel;
                if (e.PropertyName == "QuestionText") {
                    if (!string.IsNullOrEmpty(ctx.QuestionText)) {
                        // For example, a 25-character question reveals questionLbl, while 12 or
                        // exactly 20 characters become the placeholder instead; null or empty text
                        // changes nothing.
                        if (ctx.QuestionText.Length > 20) {
                            questionLbl.IsVisible = true;
                        } else {
                            this.datepicker.Placeholder = ctx.QuestionText;
                        }
                    }
                }
            }
        }

    }
}
