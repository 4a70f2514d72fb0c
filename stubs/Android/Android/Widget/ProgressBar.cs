// Stand-in for Android.Widget.ProgressBar (Mono.Android): a progress value kept within 0..Max, with the
// drawables and tint that tint it.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Widget
{
    public class ProgressBar : Views.View
    {
        private int _max = 100;
        private int _progress;

        public ProgressBar(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Lowering Max below the progress brings the progress down with it.
        /// </summary>
        public int Max
        {
            get => _max;
            set
            {
                _max = value < 0 ? 0 : value;
                if (_progress > _max)
                {
                    Progress = _max;
                }
            }
        }

        /// <summary>
        /// The value is kept within 0..Max; a change is reported through OnProgressChanged.
        /// </summary>
        public int Progress
        {
            get => _progress;
            set
            {
                var progress = value < 0 ? 0 : value > _max ? _max : value;
                if (progress != _progress)
                {
                    _progress = progress;
                    OnProgressChanged();
                }
            }
        }

        public Drawable ProgressDrawable { get; set; } = new Drawable();

        public ColorStateList ProgressBackgroundTintList { get; set; }

        public PorterDuff.Mode ProgressBackgroundTintMode { get; set; }

        internal virtual void OnProgressChanged()
        {
        }
    }
}
