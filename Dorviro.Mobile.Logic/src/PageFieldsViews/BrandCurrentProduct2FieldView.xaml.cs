/*
 * Marks the brand label with an asterisk when the bound interview view model reports a change to
 * its QuestionTextBrandCurrentProduct2 text and Mandatory is set, by subscribing to that model's
 * property notifications whenever the binding context changes.
 */
using System.ComponentModel;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandCurrentProduct2FieldView : BaseContentView
    {
        public BrandCurrentProduct2FieldView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding context type gets no subscription, so the label is left unchanged.
            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is InterviewBaseViewModel interview)
            {
                // Each matching notification appends one more asterisk to whatever text the label
                // holds.
                if (e.PropertyName == nameof(interview.QuestionTextBrandCurrentProduct2) && Mandatory)
                {
                    this.brandLbl.Text += "*";
                }
            }
        }
    }
}
