/*
 * Adds an asterisk to the brand label when the bound interview view model reports a change to its
 * brand question text and the field is mandatory; the view starts listening to PropertyChanged
 * once its binding context becomes an InterviewBaseViewModel.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandCurrentProduct3FieldView 
    {
        public BrandCurrentProduct3FieldView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null binding context or one of any other type leaves the view without a
            // subscription.
            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                switch (e.PropertyName)
                    {
                        case "QuestionTextBrandCurrentProduct3":
                        // The asterisk goes at the end of whatever text the label holds at that
                        // moment.
                        if (Mandatory)
                            {
                                brandLbl.Text += "*";
                            }
                            break;
                    }
            }
        }
    }
}
