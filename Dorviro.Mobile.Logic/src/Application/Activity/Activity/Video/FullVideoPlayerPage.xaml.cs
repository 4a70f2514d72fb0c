/*
 * Code-behind for a full-screen video page: the parameterless constructor hides the navigation bar
 * before loading the XAML, while the string constructor binds a new FullVideoPlayerViewModel and
 * sets its Source from that string.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Video
{
    public partial class FullVideoPlayerPage : ContentPage
    {
        public FullVideoPlayerPage()
        {
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        public FullVideoPlayerPage(string video)
        {
            InitializeComponent();
            BindingContext = new FullVideoPlayerViewModel();
            (BindingContext as FullVideoPlayerViewModel).Source = video;
        }
    }
}
