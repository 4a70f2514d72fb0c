// Stand-in for Rg.Plugins.Popup's PopupPage (assembly Rg.Plugins.Popup): a plain Xamarin.Forms page
// that PopupNavigation shows above the main page.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
