/*
 * Lets a CustomOTPEntry react to backspace when the field has nothing left to delete. Each key
 * event is inspected before normal dispatch. A Delete key-down while the text is null, empty or
 * whitespace calls the element's OnBackspacePressed. The event is then passed on to the base
 * handling in every case.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Widget;
using Android.Views;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ViewGroup = Android.Views.ViewGroup;
using Dorviro.Mobile.Droid.Renderers;

[assembly: ExportRenderer(typeof(CustomOTPEntry), typeof(CustomOTPEntryRenderer))]
namespace Dorviro.Mobile.Droid.Renderers
{
    [Obsolete]
    public class CustomOTPEntryRenderer : EntryRenderer
    {
        public CustomOTPEntryRenderer(Context context) : base(context)
        {
        }

        public override bool DispatchKeyEvent(KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down && e.KeyCode == Keycode.Del)
            {
                // When the field has text, Delete only erases characters as usual and the element
                // is not told.
                if (String.IsNullOrWhiteSpace(Control.Text))
                {
                    ((CustomOTPEntry) Element).OnBackspacePressed();
                }
            }

            return base.DispatchKeyEvent(e);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
        }
    }
}
