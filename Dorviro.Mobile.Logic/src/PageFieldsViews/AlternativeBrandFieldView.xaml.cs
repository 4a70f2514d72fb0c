/*
 * Code-behind for a view defined in compiled XAML; its constructor only loads that layout and adds
 * no behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.ComboBox;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Syncfusion.XForms.TextInputLayout;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlternativeBrandFieldView : ContentView
    {
        public AlternativeBrandFieldView()
        {
            // Builds the controls declared in the XAML, so named elements cannot be used before
            // this call.
            InitializeComponent();
        }
    }
}
