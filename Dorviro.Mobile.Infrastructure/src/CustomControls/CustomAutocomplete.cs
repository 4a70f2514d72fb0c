using System;
using System.Runtime.CompilerServices;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Combo box that raises OnSelectionChange with the new SelectedItem.
    /// </summary>
    public class CustomAutocomplete : SfComboBox
    {
        public static readonly BindableProperty ThemeColorProperty =
            BindableProperty.Create(nameof(ThemeColor), typeof(Color), typeof(CustomAutocomplete), Color.Default);

        public event Action<object> OnSelectionChange;

        public Color ThemeColor
        {
            get { return (Color)GetValue(ThemeColorProperty); }
            set { SetValue(ThemeColorProperty, value); }
        }

        public bool Mandatory { get; set; }

        /// <summary>
        /// Marks the placeholder as mandatory with one trailing asterisk, however often it is called.
        /// </summary>
        public void MarkMandatory()
        {
            Placeholder = Placeholder.TrimEnd('*') + "*";
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == SelectedItemProperty.PropertyName)
            {
                OnSelectionChange?.Invoke(SelectedItem);
            }
        }
    }
}
