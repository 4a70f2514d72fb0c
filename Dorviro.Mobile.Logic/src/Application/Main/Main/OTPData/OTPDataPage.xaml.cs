/*
 * Compiled-XAML page that loads its layout and hides the navigation back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main.OTPData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPDataPage : ContentPage
    {
        public OTPDataPage()
        {
            InitializeComponent();

            // Takes effect only when this page is pushed inside a NavigationPage.
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
