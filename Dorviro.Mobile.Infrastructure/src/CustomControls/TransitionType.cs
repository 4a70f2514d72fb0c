/*
 * Transition kinds; None is -1, so Default keeps zero, the value an unset field has.
 */
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    public enum TransitionType
    {
        None = -1,

        Default = 0,

        Fade = 1,

        Flip = 2,

        Scale = 3,

        SlideFromLeft = 4,

        SlideFromRight = 5,

        SlideFromTop = 6,

        SlideFromBottom = 7
    }
}
