// Stand-in for Android.Widget.SeekBar (Mono.Android): a progress bar the user drags; every progress change raises
// ProgressChanged.
using System;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Widget
{
    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context)
            : base(context)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public Drawable Thumb { get; set; } = new Drawable();

        internal override void OnProgressChanged()
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs());
        }

        public class ProgressChangedEventArgs : EventArgs
        {
        }
    }
}
