// Stand-in for Rg.Plugins.Popup's PopupPage (assembly Rg.Plugins.Popup): a plain Xamarin.Forms page
// that PopupNavigation shows above the main page.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// A popup that does not handle the back button itself is closed by the device, not popped as a modal page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
