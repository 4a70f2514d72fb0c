// Stand-in for Syncfusion's SfSegmentedControl, SfSegmentItem and SelectionChangedEventArgs
// (Syncfusion.Buttons.XForms): a plain Xamarin.Forms view holding segment items and the selected
// index, with the members this app sets.
using System;
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// Only Image exists in this stub; Syncfusion's SegmentDisplayMode also has Text and
    /// ImageWithText.
    /// </summary>
    public enum SegmentDisplayMode
    {
        Image
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; internal set; }
    }

    public class SfSegmentItem : BindableObject
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfSegmentItem));

        public static readonly BindableProperty FontColorProperty =
            BindableProperty.Create(nameof(FontColor), typeof(Color), typeof(SfSegmentItem), Color.Default);

        public static readonly BindableProperty FontIconFontColorProperty =
            BindableProperty.Create(nameof(FontIconFontColor), typeof(Color), typeof(SfSegmentItem), Color.Default);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color FontColor
        {
            get { return (Color)GetValue(FontColorProperty); }
            set { SetValue(FontColorProperty, value); }
        }

        public Color FontIconFontColor
        {
            get { return (Color)GetValue(FontIconFontColorProperty); }
            set { SetValue(FontIconFontColorProperty, value); }
        }

        public string FontIconFontFamily { get; set; }

        public string IconFont { get; set; }
    }

    [ContentProperty(nameof(ItemsSource))]
    public class SfSegmentedControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSegmentedControl),
                propertyChanged: (bindable, oldValue, newValue) => ((SfSegmentedControl)bindable).ShareBindingContext());

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfSegmentedControl), -1, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((SfSegmentedControl)bindable).SelectionChanged?.Invoke(bindable, new SelectionChangedEventArgs { Index = (int)newValue }));

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfSegmentedControl), Color.Default);

        public static readonly BindableProperty SelectionTextColorProperty =
            BindableProperty.Create(nameof(SelectionTextColor), typeof(Color), typeof(SfSegmentedControl), Color.Default);

        /// <summary>
        /// Raised whenever SelectedIndex changes, whether a segment was tapped or the index was set.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Color SelectionTextColor
        {
            get { return (Color)GetValue(SelectionTextColorProperty); }
            set { SetValue(SelectionTextColorProperty, value); }
        }

        /// <summary>
        /// This property and the three below are kept but drawn by nothing in this stub, unlike
        /// Syncfusion, where they shape how the segments look.
        /// </summary>
        public int VisibleSegmentsCount { get; set; }

        public double CornerRadius { get; set; }

        public double FontSize { get; set; }

        public SegmentDisplayMode DisplayMode { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ShareBindingContext();
        }

        /// <summary>
        /// Segment items are not children of the view, so they get its binding context from here.
        /// </summary>
        void ShareBindingContext()
        {
            foreach (var item in ItemsSource ?? new object[0])
            {
                if (item is BindableObject bindable)
                {
                    SetInheritedBindingContext(bindable, BindingContext);
                }
            }
        }
    }
}
