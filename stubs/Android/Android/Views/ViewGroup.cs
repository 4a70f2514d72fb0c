// Stand-in for Android.Views.ViewGroup (Mono.Android): a view holding child views; renderers are view groups
// holding their native control.
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime)
        {
            return false;
        }
    }
}
