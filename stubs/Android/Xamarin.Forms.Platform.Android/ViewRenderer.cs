// Stand-in for Xamarin.Forms.Platform.Android's ViewRenderer<TView, TNativeView>: a renderer whose native control
// is one Android view.
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// SetNativeControl makes the given view both Control and the renderer's only child.
    /// </summary>
    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View
        where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context)
            : base(context)
        {
        }

        protected ViewRenderer()
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            Children.Clear();
            Children.Add(control);
        }
    }
}
