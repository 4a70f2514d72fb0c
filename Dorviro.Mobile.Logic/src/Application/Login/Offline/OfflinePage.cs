/*
 * Shows the offline screen built from compiled XAML and hides the navigation bar for this page, so
 * no title bar or back button appears.
 */
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Infrastructure.Services;
using Dorviro.Mobile.Logic.Application.Login.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Login.Offline
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfflinePage : ContentPage
	{
		public OfflinePage ()
		{
			InitializeComponent ();
			NavigationPage.SetHasNavigationBar(this, false);
        }
    } 
} 
