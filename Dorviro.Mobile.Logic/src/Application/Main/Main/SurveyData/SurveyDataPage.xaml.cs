/*
 * Code-behind for a compiled-XAML Xamarin.Forms page; the constructor builds the markup, then
 * hides the navigation bar's back button.
 */
using Dorviro.Mobile.Infrastructure.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main.SurveyData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyDataPage : ContentPage
    {
        public SurveyDataPage()
        {
            InitializeComponent();

            // This takes effect only when the page sits in a NavigationPage, and it removes the
            // toolbar back button only.
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
