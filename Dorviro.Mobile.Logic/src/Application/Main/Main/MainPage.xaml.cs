/*
 * Xamarin.Forms page that shows a navigation bar, ignores the hardware back button, and hides the
 * add toolbar button when its MainViewModel has position-info gathering disabled.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage
    {
        public MainPage()
        {
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, true);
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page is not popped.
            return true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is MainViewModel vm && !vm.EnablePosInfoGather)
            {
                // The button is never re-added, so a later view model with gathering enabled still
                // lacks it.
                ToolbarItems.Remove(btnAdd);
            }
        }
    }
}
