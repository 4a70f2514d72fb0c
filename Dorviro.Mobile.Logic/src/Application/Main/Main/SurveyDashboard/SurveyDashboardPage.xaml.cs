/*
 * A compiled-XAML page whose constructor builds its markup and then hides the navigation bar's
 * back button.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorviro.Mobile.Logic.Application.Main.Main;
using Dorviro.Mobile.Core;
namespace Dorviro.Mobile.Logic.Application.Main.Main.SurveyDashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyDashboardPage : ContentPage
    {
        #region Constructor

        public SurveyDashboardPage()
        {
            
            InitializeComponent();
            // This setting only shows when the page is hosted in a NavigationPage; it hides the
            // bar's back arrow but leaves the system back button working.
            NavigationPage.SetHasBackButton(this, false);
        }

        #endregion
    }
}
