/*
 * A Xamarin.Forms content view whose layout is defined in XAML compiled at build time.
 */
using Dorviro.Mobile.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmokerFieldView : ContentView
    {
        public SmokerFieldView()
        {
            // Builds the XAML-defined child elements, which exist only after this call.
            InitializeComponent();
        }
    }
}
