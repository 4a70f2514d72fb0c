/*
 * Code-behind for a XAML content page that builds its components and hides the navigation bar, so
 * it shows without a title bar inside a NavigationPage.
 */
using Dorviro.Mobile.Infrastructure.Application;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Logic.Application.Login.Login;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitialPage : ContentPage
    {
        public InitialPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
