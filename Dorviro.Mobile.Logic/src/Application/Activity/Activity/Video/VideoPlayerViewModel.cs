/*
 * Holds the URL shown by a video player screen and closes that screen as a modal. OnNavigatedAsync
 * takes the URL from the navigation parameter. The back command pops the modal through
 * NavigationService, or through the app's survey navigation page when no service is set.
 */
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using System;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Common;
using Xamarin.Forms;
namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Video
{
    [ScreenKey("OtherMultimediaContent")]
    public class VideoPlayerViewModel : ThemableViewModel
    {
        private string _source;
        public string Source
        {
            get => _source;
            set
            {
                _source = value;
                // Raises change notification for Source so bindings read the new URL.
                OnPropertyChanged();
            }
        }

        public override Task OnNavigatedAsync(object parameter)
        {
            // A null, non-string or blank parameter leaves the previous Source in place.
            if (parameter is string urlValue && !string.IsNullOrWhiteSpace(urlValue))
            {
                Source = urlValue;
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// Each read of this property creates a new command instance.
        /// </summary>
        public System.Windows.Input.ICommand BackCommand => new AsyncRelayCommand(() => OnBackAsync(), () => Validate(), this);

        public async Task OnBackAsync()
        {
            if (NavigationService != null)
            {
                await NavigationService.GoBackModalAsync();
            }
            else
            {
                await App.SurveyNavigationPage.Navigation.PopModalAsync();
            }
        }
    }
}
