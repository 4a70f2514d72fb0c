/*
 * View model for a full-screen video player, with bindable playback settings and commands that act
 * on the MediaElement passed as the command parameter. Navigation supplies SourceName, the name of
 * a video packaged with the app. The local-play command copies that file once into the app data
 * directory and then points Source at the copy. Play/pause and stop only forward to the element
 * and keep no playback state of their own, and every setter raises a change notification even when
 * the value is unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using MvvmHelpers.Commands;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Video
{
    [ScreenKey("OtherMultimediaContent")]
    public class FullVideoPlayerViewModel : ThemableViewModel
    {
        #region FIELDS

        private MediaSource _source;
        private Aspect _aspect;
        private string _sourceName;
        /// <summary>
        /// Auto-play, looping, keep-screen-on and visible controls all start on until a binding or
        /// caller changes them.
        /// </summary>
        private bool _autoPlay = true;
        private bool _isLooping = true;
        private bool _keepScreenOn = true;
        private bool _showsPlaybackControls = true;

        #endregion

        #region CONSTRUCTOR

        public FullVideoPlayerViewModel()
        {
            // Aspects is filled by its initializer before this body runs, so index 0 is
            // Aspect.AspectFill, which becomes the starting aspect.
            Aspect = Aspects[0];
            PlayPauseCommand = new AsyncCommand<MediaElement>(InvokePlayPauseCommandAsync);
            StopCommand = new AsyncCommand<MediaElement>(InvokeStopCommandAsync);
            PlayLocalVideoCommand = new AsyncCommand(InvokePlayLocalVideoCommandAsync);
        }

        #endregion

        #region BINDABLE PROPERTIES

        public ObservableCollection<Aspect> Aspects { get; } =
            new ObservableCollection<Aspect>
            {
                Aspect.AspectFill,
                Aspect.AspectFit,
                Aspect.Fill
            };

        #endregion

        #region COMMANDS

        public ICommand PlayPauseCommand { get; }
        public ICommand StopCommand { get; }
        public ICommand PlayLocalVideoCommand { get; }
        public ICommand PlayRemoteVideoCommand { get; }

        #endregion

        #region PROPERTIES
        public MediaSource Source
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged();
            }
        }

        public string SourceName
        {
            get { return _sourceName; }
            set
            {
                _sourceName = value;
                OnPropertyChanged();
            }
        }

        public Aspect Aspect
        {
            get { return _aspect; }
            set
            {
                _aspect = value;
                OnPropertyChanged();
            }
        }

        public bool AutoPlay
        {
            get { return _autoPlay; }
            set
            {
                _autoPlay = value;
                OnPropertyChanged();
            }
        }

        public bool IsLooping
        {
            get { return _isLooping; }
            set
            {
                _isLooping = value;
                OnPropertyChanged();
            }
        }

        public bool KeepScreenOn
        {
            get { return _keepScreenOn; }
            set
            {
                _keepScreenOn = value;
                OnPropertyChanged();
            }
        }

        public bool ShowsPlaybackControls
        {
            get { return _showsPlaybackControls; }
            set
            {
                _showsPlaybackControls = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region OVERRIDDEN METHODS
        public override Task OnNavigatedAsync(object parameter)
        {
            // Only a non-blank string replaces SourceName; null, other types or whitespace leave
            // the previous name in place for the local-play command.
            if (parameter is string sourceName && !string.IsNullOrWhiteSpace(sourceName))
                SourceName = sourceName;

            return Task.FromResult(0);
        }
        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// The bound MediaElement must be passed as the CommandParameter, since a null parameter
        /// fails on the first member access.
        /// </summary>
        private Task InvokePlayPauseCommandAsync(MediaElement mediaElement)
        {
            // Any state other than Playing, such as Paused, Stopped or Opening, leads to Play, so
            // the command toggles without tracking state itself.
            if (mediaElement.CurrentState == MediaElementState.Playing)
            {
                mediaElement.Pause();
            }
            else
            {
                mediaElement.Play();
            }

            return Task.CompletedTask;
        }

        private Task InvokeStopCommandAsync(MediaElement mediaElement)
        {
            mediaElement.Stop();
            return Task.CompletedTask;
        }

        private async Task InvokePlayLocalVideoCommandAsync()
        {
            // The name is read once, so the copy and the path lookup agree; a null name makes
            // Path.Combine throw ArgumentNullException before any copy.
            string bundleFileName = SourceName;

            // Copy the file into a local directory on the device so that it can be played
            await CopyVideoIfNotExistsAsync(bundleFileName);

            // Play the video using the local file path.
            string targetVideoFilePath = GetLocalFilePathByName(bundleFileName);
            // Setting Source raises the change notification that hands the new file to the bound
            // player.
            Source = MediaSource.FromFile(targetVideoFilePath);
        }

        private async Task CopyVideoIfNotExistsAsync(string filename)
        {
            string targetVideoFile = GetLocalFilePathByName(filename);
            // An existing target is reused as is, so each file name is copied from the package at
            // most once unless the file is deleted.
            if (!File.Exists(targetVideoFile))
            {
                // The copy is written beside the target and moved in place only when complete, so
                // a failed or interrupted copy leaves no truncated target behind.
                string partialVideoFile = targetVideoFile + ".part";
                using (var inputStream = await FileSystem.OpenAppPackageFileAsync(filename))
                using (var outputStream = File.Create(partialVideoFile))
                    await inputStream.CopyToAsync(outputStream);
                File.Move(partialVideoFile, targetVideoFile);
            }
        }

        private string GetLocalFilePathByName(string filename)
        {
            // Path.GetFileName drops any folders, so a package name such as videos/intro.mp4 maps
            // to intro.mp4 directly under the app data directory, and names that differ only by
            // folder share one local copy.
            return Path.Combine(FileSystem.AppDataDirectory, Path.GetFileName(filename));
        }

        #endregion
    }
}
