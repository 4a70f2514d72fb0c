// Stand-in for Syncfusion's SfCardView and SfCardLayout (Syncfusion.Cards.XForms): plain Xamarin.Forms
// layouts with the members this app sets.
using Xamarin.Forms;

namespace Syncfusion.XForms.Cards
{
    public enum IndicatorPosition
    {
        Left
    }

    public enum CardSwipeDirection
    {
        Right
    }

    public class SfCardView : ContentView
    {
        public static readonly BindableProperty IndicatorColorProperty =
            BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(SfCardView), Color.Default);

        public Color IndicatorColor
        {
            get { return (Color)GetValue(IndicatorColorProperty); }
            set { SetValue(IndicatorColorProperty, value); }
        }

        public IndicatorPosition IndicatorPosition { get; set; }

        public double IndicatorThickness { get; set; }
    }

    /// <summary>
    /// Holds its cards one under another.
    /// </summary>
    public class SfCardLayout : StackLayout
    {
        public bool ShowSwipedCard { get; set; }

        public CardSwipeDirection SwipeDirection { get; set; }
    }
}
