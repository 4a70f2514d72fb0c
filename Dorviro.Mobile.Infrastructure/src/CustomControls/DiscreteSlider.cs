using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Slider over the whole numbers from Minimum to Maximum, drawn with a tick per step.
    /// </summary>
    public class DiscreteSlider : View
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(int), typeof(DiscreteSlider), 0, BindingMode.TwoWay);

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Minimum { get; set; }

        public int Maximum { get; set; }

        public float TickWidth { get; set; } = 2;

        /// <summary>
        /// Called by the platform slider after the user moves it. Value is already set by then, and
        /// its two-way binding has passed it on, so nothing is left to send.
        /// </summary>
        public void SendValue()
        {
        }
    }
}
