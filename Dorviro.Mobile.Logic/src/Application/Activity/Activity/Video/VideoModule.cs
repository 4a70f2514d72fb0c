/*
 * Navigation module for the video player: constructing it pushes InitialPage, entering it passes
 * its arguments on in a navigation to VideoPlayerPage, and RegisterPages pairs that page with
 * VideoPlayerViewModel.
 */
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Infrastructure.Application;
using Dorviro.Mobile.Logic.Application.Login;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Video
{
    public class VideoModule : BaseModule
    {
        public VideoModule()
        {
            Navigation.PushAsync(new InitialPage());
        }

        public override void OnNavigateToModule(Page page, object args)
        {
            NavigationService.NavigateToAsync<VideoPlayerPage>(args);
        }

        public override void InitializeModule()
        {
        }

        public override void RegisterPages()
        {
            Register<VideoPlayerPage, VideoPlayerViewModel>();
        }
    }
}
