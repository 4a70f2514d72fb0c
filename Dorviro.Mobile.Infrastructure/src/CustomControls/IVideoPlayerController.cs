/*
 * Contract that exposes a settable playback status and duration for a video player.
 */
using System;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    public interface IVideoPlayerController
    {
        VideoStatus Status { get; set; }

        TimeSpan Duration { get; set; }
    }
}
