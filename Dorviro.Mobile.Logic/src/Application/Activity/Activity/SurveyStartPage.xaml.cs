/*
 * Code-behind for a XAML page shown without a navigation bar when it is inside a NavigationPage.
 */
namespace Dorviro.Mobile.Logic.Application.Activity.Activity
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyStartPage : ContentPage
    {
        public SurveyStartPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // Builds the page's controls from its XAML, which the XamlCompilation attribute
            // compiles at build time.
            InitializeComponent();
        }
    }
}
