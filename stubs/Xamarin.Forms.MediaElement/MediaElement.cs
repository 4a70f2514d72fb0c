// Stand-in for the Xamarin.Forms 4 experimental MediaElement (dropped in Xamarin.Forms 5): a plain view with
// the bindable properties the XAML sets and a playback state; nothing is decoded or shown.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2014/forms", "Xamarin.Forms")]

namespace Xamarin.Forms
{
    /// <summary>
    /// There are only three states here; the library's enum also has Closed, Opening and Buffering.
    /// </summary>
    public enum MediaElementState
    {
        Stopped,
        Playing,
        Paused
    }

    public class MediaElement : View
    {
        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(MediaElement), Aspect.AspectFit);

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElement), true);

        public static readonly BindableProperty IsLoopingProperty =
            BindableProperty.Create(nameof(IsLooping), typeof(bool), typeof(MediaElement), false);

        public static readonly BindableProperty KeepScreenOnProperty =
            BindableProperty.Create(nameof(KeepScreenOn), typeof(bool), typeof(MediaElement), false);

        public static readonly BindableProperty ShowsPlaybackControlsProperty =
            BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);

        // A new source starts playing when AutoPlay is on, as a player does once the media opens.
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var element = (MediaElement)bindable;
                    element.CurrentState = newValue != null && element.AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped;
                });

        private MediaElementState _currentState;

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        public bool IsLooping
        {
            get { return (bool)GetValue(IsLoopingProperty); }
            set { SetValue(IsLoopingProperty, value); }
        }

        public bool KeepScreenOn
        {
            get { return (bool)GetValue(KeepScreenOnProperty); }
            set { SetValue(KeepScreenOnProperty, value); }
        }

        public bool ShowsPlaybackControls
        {
            get { return (bool)GetValue(ShowsPlaybackControlsProperty); }
            set { SetValue(ShowsPlaybackControlsProperty, value); }
        }

        public MediaSource Source
        {
            get { return (MediaSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public MediaElementState CurrentState
        {
            get { return _currentState; }
            private set
            {
                _currentState = value;
                OnPropertyChanged();
            }
        }

        public void Play()
        {
            // Play, Pause and Stop only set the state here; the library's methods send a request
            // to the platform player, whose renderer then reports the new state.
            CurrentState = MediaElementState.Playing;
        }

        public void Pause()
        {
            CurrentState = MediaElementState.Paused;
        }

        public void Stop()
        {
            CurrentState = MediaElementState.Stopped;
        }
    }
}
