/*
 * Playback states; NotReady is zero, so an unset status reads as NotReady.
 */
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    public enum VideoStatus
    {
        NotReady = 0,
        Playing = 1,
        Paused = 2
    }
}
