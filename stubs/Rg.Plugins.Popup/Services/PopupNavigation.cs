// Stand-in for Rg.Plugins.Popup's PopupNavigation (assembly Rg.Plugins.Popup): a real stack of popup
// pages; the screen of the host shows the top one.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>
        /// Raised after a popup is shown and after it is removed, so the platform can take it over and
        /// give it back.
        /// </summary>
        public event EventHandler<PopupPage> Pushed;

        public event EventHandler<PopupPage> Popped;

        /// <summary>
        /// Bottom first, top last.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get { return _popupStack; }
        }

        /// <summary>
        /// The popup joins the application, so its dynamic resources resolve, and appears.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            _popupStack.Add(page);
            page.Parent = Application.Current;
            page.SendAppearing();
            Pushed?.Invoke(this, page);

            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
            {
                throw new InvalidOperationException("No popup to pop.");
            }

            Remove(_popupStack[_popupStack.Count - 1]);

            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            while (_popupStack.Count > 0)
            {
                Remove(_popupStack[_popupStack.Count - 1]);
            }

            return Task.CompletedTask;
        }

        void Remove(PopupPage page)
        {
            _popupStack.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
            Popped?.Invoke(this, page);
        }
    }
}
