/*
 * Video page that receives its source as a string and asks for landscape orientation to be allowed
 * only while the page is on screen.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Video
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPlayerPage : ContentPage
    {
        public VideoPlayerPage()
        {
            // Only this constructor hides the navigation bar; the string constructor keeps it.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        public VideoPlayerPage(string video)
        {
            InitializeComponent();
            BindingContext = new VideoPlayerViewModel();
            (BindingContext as VideoPlayerViewModel).Source = video;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This message is paired with the one sent when the page disappears, so landscape is
            // allowed only while the page is shown.
            MessagingCenter.Send<VideoPlayerPage>(this, "AllowLandscape");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Send<VideoPlayerPage>(this, "PreventLandscape");
        }

    }
}
