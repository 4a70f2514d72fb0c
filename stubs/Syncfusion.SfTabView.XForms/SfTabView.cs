// Stand-in for Syncfusion's SfTabView and its items and settings (Syncfusion.SfTabView.XForms): a plain
// Xamarin.Forms view that shows the content of the selected tab, with the members this app uses.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    /// <summary>
    /// Only Text exists in this stub; Syncfusion's TabDisplayMode also has Image, ImageWithText and
    /// NoHeader.
    /// </summary>
    public enum TabDisplayMode
    {
        Text
    }

    /// <summary>
    /// Only Top exists in this stub; Syncfusion's SelectionIndicatorPosition also has Bottom and
    /// Fill.
    /// </summary>
    public enum SelectionIndicatorPosition
    {
        Top
    }

    public class SelectionIndicatorSettings
    {
        public Color Color { get; set; }

        public SelectionIndicatorPosition Position { get; set; }

        public double StrokeThickness { get; set; }
    }

    public class SfTabItem
    {
        public View Content { get; set; }

        public ImageSource ImageSource { get; set; }

        public string FontIconFontFamily { get; set; }
    }

    public class TabItemCollection : List<SfTabItem>
    {
    }

    public class TabItemTappedEventArgs : EventArgs
    {
        public SfTabItem TabItem { get; internal set; }
    }

    public class SfTabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0,
                propertyChanged: (bindable, oldValue, newValue) => ((SfTabView)bindable).OnSelectedIndexChanged());

        TabItemCollection _items = new TabItemCollection();

        /// <summary>
        /// The stand-in has no touch: selecting a tab by setting SelectedIndex counts as tapping it.
        /// </summary>
        public event EventHandler<TabItemTappedEventArgs> TabItemTapped;

        public TabItemCollection Items
        {
            get { return _items; }
            set
            {
                _items = value;
                ShowSelected();
            }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public int VisibleHeaderCount { get; set; }

        public TabDisplayMode DisplayMode { get; set; }

        public bool EnableSwiping { get; set; }

        public SelectionIndicatorSettings SelectionIndicatorSettings { get; set; }

        void OnSelectedIndexChanged()
        {
            ShowSelected();

            if (Content != null)
            {
                TabItemTapped?.Invoke(this, new TabItemTappedEventArgs { TabItem = _items[SelectedIndex] });
            }
        }

        void ShowSelected()
        {
            Content = SelectedIndex >= 0 && SelectedIndex < _items.Count ? _items[SelectedIndex].Content : null;
        }
    }
}
