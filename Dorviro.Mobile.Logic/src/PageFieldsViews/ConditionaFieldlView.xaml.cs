/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConditionaFieldlView : ContentView
    {

        public ConditionaFieldlView()
        {
            // Builds the XAML-declared elements, so named children exist only after this call.
            InitializeComponent();
        }
    }
}
