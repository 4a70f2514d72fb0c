using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Entry that shows Date in FormatDate (the short date pattern when unset); typed text that
    /// reads as a date in that format becomes the Date.
    /// </summary>
    public class CustomDateEntry : Entry
    {
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTimeOffset), typeof(CustomDateEntry), default(DateTimeOffset), BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomDateEntry)bindable).ShowDate(),
                defaultValueCreator: bindable => DateTimeOffset.Now);

        public static readonly BindableProperty FormatDateProperty =
            BindableProperty.Create(nameof(FormatDate), typeof(string), typeof(CustomDateEntry), "d",
                propertyChanged: (bindable, oldValue, newValue) => ((CustomDateEntry)bindable).ShowDate(),
                coerceValue: (bindable, value) => value ?? "d");

        public DateTimeOffset Date
        {
            get { return (DateTimeOffset)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        public string FormatDate
        {
            get { return (string)GetValue(FormatDateProperty); }
            set { SetValue(FormatDateProperty, value); }
        }

        public bool DisableText { get; set; }

        public CustomDateEntry()
        {
            ShowDate();

            TextChanged += (sender, e) =>
            {
                // Text that already shows Date leaves it alone, so its time of day is kept.
                if (e.NewTextValue != Date.ToString(FormatDate, CultureInfo.CurrentCulture)
                    && DateTimeOffset.TryParseExact(e.NewTextValue, FormatDate, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out var date))
                {
                    Date = date;
                }
            };
        }

        void ShowDate()
        {
            Text = Date.ToString(FormatDate, CultureInfo.CurrentCulture);
        }
    }
}
