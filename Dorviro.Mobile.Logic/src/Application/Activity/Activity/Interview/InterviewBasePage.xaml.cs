/*
 * Hides the navigation bar on this Xamarin.Forms page; when it appears with a ThemableViewModel as
 * binding context, it queues InitializeAsync on the main thread once, then OnNavigatedAsync with
 * null on every appearance.
 */
using System;
using System.Threading.Tasks;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview
{
    public partial class InterviewBasePage : ContentPage
    {
        private bool _initialized;

        public int PageId { get; set; }
        public bool IsKeyVisualPage { get; set; }

        public InterviewBasePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Returns before _initialized is set, so one-time initialization waits for an
            // appearance that has a binding context.
            if (BindingContext == null)
            {
                return;
            }

            // Used to ensure that page multiple apears dont fire
            // multiple event.
            if (!_initialized)
            {
                if (BindingContext is ThemableViewModel)
                {
                    Device.BeginInvokeOnMainThread(async () => { await ((ThemableViewModel)BindingContext).InitializeAsync().ConfigureAwait(false); });
                }

                _initialized = true;
            }

            if (BindingContext is ThemableViewModel)
            {
                // Also runs on the first appearance. It is queued after InitializeAsync but not
                // chained to it, so the two async calls can overlap.
                Device.BeginInvokeOnMainThread(async () => { await ((ThemableViewModel)BindingContext).OnNavigatedAsync(null).ConfigureAwait(false); });
            }
        }
    }
}
