using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// The navigation page every module is.
    /// </summary>
    public class CustomNavigationPage : NavigationPage
    {
    }
}
