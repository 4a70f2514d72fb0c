using System;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// One-digit entry of an OTP code; reports a backspace on an empty box so the page can move
    /// focus back to the previous box.
    /// </summary>
    public class CustomOTPEntry : Entry
    {
        public event EventHandler BackspacePressed;

        public void OnBackspacePressed()
        {
            BackspacePressed?.Invoke(this, EventArgs.Empty);
        }
    }
}
