/*
 * Code-behind for the web player page, which loads its compiled XAML layout and hides the
 * navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Web
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPlayerPage : ContentPage
    {
        public WebPlayerPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
