using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// A tabbed page; NavigationService lets a module go back from it even when it is the only page.
    /// </summary>
    public class CustomTabPage : TabbedPage
    {
    }
}
