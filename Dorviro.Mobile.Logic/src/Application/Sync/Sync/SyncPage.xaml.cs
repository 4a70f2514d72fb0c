/*
 * Builds a Xamarin.Forms page from its compiled XAML and hides the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Sync.Sync
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncPage : ContentPage
    {
        public SyncPage()
        {
            InitializeComponent();
            // This only has an effect when the page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }        
    }
}
