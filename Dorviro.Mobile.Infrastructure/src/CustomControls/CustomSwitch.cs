/*
 * Syncfusion switch with one extra bindable value, ThemeColor, kept in the control's bindable
 * store.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    public class CustomSwitch : SfSwitch
    {
        /// <summary>
        /// Unset, ThemeColor reads Color.Default; the getter unboxes the stored Color.
        /// </summary>
        public static readonly BindableProperty ThemeColorProperty =
            BindableProperty.Create(nameof(ThemeColor), typeof(Color), typeof(CustomSwitch), Color.Default);

        public Color ThemeColor
        {
            get { return (Color)GetValue(ThemeColorProperty); }
            set { SetValue(ThemeColorProperty, value); }
        }
    }
}
