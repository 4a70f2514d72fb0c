// Stand-in for Syncfusion's SfComboBox (Syncfusion.SfComboBox.XForms, kept in Syncfusion.Core.XForms
// here): a plain Xamarin.Forms view holding a data source and the selected item, with the members this
// app sets.
using System.Collections;
using Syncfusion.SfComboBox.XForms;
using Xamarin.Forms;

namespace Syncfusion.SfComboBox.XForms
{
    public enum SuggestionBoxPlacement
    {
        Bottom
    }
}

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : View
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(SfComboBox));

        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        /// <summary>
        /// The property of each item that is shown; the item itself when empty.
        /// </summary>
        public string DisplayMemberPath { get; set; }

        public string SelectedValuePath { get; set; }

        public bool IsEditable { get; set; }

        public SuggestionBoxPlacement SuggestionBoxPlacement { get; set; }
    }
}
