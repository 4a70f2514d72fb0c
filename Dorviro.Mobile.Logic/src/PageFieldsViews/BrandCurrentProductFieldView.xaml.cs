/*
 * A field view that subscribes to its interview view model's change notifications and, when the
 * brand question text property changes on a mandatory field, appends an asterisk to the brand
 * label.
 */
using System.ComponentModel;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandCurrentProductFieldView : BaseContentView
    {
        public BrandCurrentProductFieldView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                // Subscribing here is needed because the view model only becomes available once
                // the binding context is set.
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is InterviewBaseViewModel vm)
            {
                switch (e.PropertyName)
                {
                    // Only this property name triggers an update; every other notification is
                    // ignored.
                    case "QuestionTextBrandCurrentProduct":
                        if (Mandatory)
                        {
                            // The asterisk is appended to whatever text the label currently shows,
                            // marking the field as required.
                            brandLbl.Text = brandLbl.Text + "*";
                        }
                        break;
                }
            }
        }
    }
}
