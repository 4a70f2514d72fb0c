/*
 * Sets scAge to four visible segments once the bound interview view model reports an empty
 * FifthRange, by listening to the model's property notifications after each binding-context
 * change.
 */
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Dorviro.Mobile.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgeVerificationFieldView : ContentView {
        public AgeVerificationFieldView() {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            // Only an InterviewBaseViewModel context gets the subscription; any other context is
            // ignored.
            if (BindingContext is InterviewBaseViewModel viewModel) {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, 
                                     System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Acts on the currently bound model, not the event sender.
            if (BindingContext is InterviewBaseViewModel) {
                var vm = BindingContext as InterviewBaseViewModel;
                if (e.PropertyName == nameof(vm.FifthRange)) {
                    // A non-empty FifthRange leaves the segment count unchanged.
                    if (string.IsNullOrEmpty(vm.FifthRange)) {
                        scAge.VisibleSegmentsCount = 4;
                    }
                }
            }
        }
    }
}
