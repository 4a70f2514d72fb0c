/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from its XAML, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main.OTPData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPDataView : ContentView
    {
        public OTPDataView()
        {
            // Builds the XAML-defined layout; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
