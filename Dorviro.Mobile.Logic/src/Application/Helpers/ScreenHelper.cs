/*
 * Estimates a view's position on screen by adding its X and Y to those of each ancestor up to, but
 * not including, the App.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Helpers
{
    public static class ScreenHelper
    {
        public static (double X, double Y) GetScreenCoordinates(VisualElement view)
        {
            var cx = view.X;
            var cy = view.Y;

            if (view.Parent.GetType() != typeof(App))
            {

                VisualElement parent = (VisualElement)view.Parent;

                while (parent != null)
                {
                    cx += parent.X;
                    cy += parent.Y;

                    // Example: a view at (10, 5) inside a layout at (20, 30) whose parent is the
                    // App gives (30, 35).
                    if (parent.Parent != null && parent.Parent?.GetType() != typeof(App))
                    {
                        parent = (VisualElement)parent.Parent;
                    }
                    else
                    {
                        parent = null;
                    }
                }
            }

            return (cx, cy);
        }
    }
}
