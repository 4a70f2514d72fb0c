/*
 * Code-behind for a Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureFieldView : ContentView
    {
        public SignatureFieldView()
        {
            // Builds the elements declared in the paired XAML, so it must run before they are
            // accessed.
            InitializeComponent();
        }
    }
}
