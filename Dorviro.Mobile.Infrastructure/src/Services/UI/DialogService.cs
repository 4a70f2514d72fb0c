using System;
using System.Linq;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services.UI;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.Services.UI
{
    /// <summary>
    /// Messages are alerts of the current main page; the loading message is a popup above it.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Without cancelText there is one button (okText, else "OK"); the callback of the button
        /// chosen runs before the returned task completes.
        /// </summary>
        public async Task ShowMessage(string message, string title = null, string okText = null, string cancelText = null, Func<Task> onOk = null, Func<Task> onCancel = null)
        {
            var page = Xamarin.Forms.Application.Current.MainPage;
            var accepted = true;

            if (cancelText == null)
            {
                await page.DisplayAlert(title, message, okText ?? "OK");
            }
            else
            {
                accepted = await page.DisplayAlert(title, message, okText ?? "OK", cancelText);
            }

            if (accepted && onOk != null)
            {
                await onOk();
            }
            else if (!accepted && onCancel != null)
            {
                await onCancel();
            }
        }

        /// <summary>
        /// The popup stays until the returned action runs, which removes it while it is still the
        /// top popup.
        /// </summary>
        public async Task<Action> ShowLoading(string message, Func<Task> work)
        {
            var popup = new PopupPage
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        new ActivityIndicator { IsRunning = true },
                        new Label { Text = message }
                    }
                }
            };

            await PopupNavigation.Instance.PushAsync(popup, false);
            await work();

            return () =>
            {
                if (PopupNavigation.Instance.PopupStack.LastOrDefault() == popup)
                {
                    PopupNavigation.Instance.PopAsync(false);
                }
            };
        }
    }
}
