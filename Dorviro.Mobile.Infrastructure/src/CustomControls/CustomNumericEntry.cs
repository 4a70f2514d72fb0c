using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Numeric entry whose Value and Text follow each other. Typed text is kept as it is (a phone
    /// number keeps its leading zero); the binding converts it to the source's type.
    /// </summary>
    public class CustomNumericEntry : Entry
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(CustomNumericEntry), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomNumericEntry)bindable).Text = newValue?.ToString());

        public static readonly BindableProperty IsPhoneProperty =
            BindableProperty.Create(nameof(IsPhone), typeof(bool), typeof(CustomNumericEntry), false);

        public static readonly BindableProperty MinPhoneLengthProperty =
            BindableProperty.Create(nameof(MinPhoneLength), typeof(int), typeof(CustomNumericEntry), 0);

        public static readonly BindableProperty MaxPhoneLengthProperty =
            BindableProperty.Create(nameof(MaxPhoneLength), typeof(int), typeof(CustomNumericEntry), 0);

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool IsPhone
        {
            get { return (bool)GetValue(IsPhoneProperty); }
            set { SetValue(IsPhoneProperty, value); }
        }

        public int MinPhoneLength
        {
            get { return (int)GetValue(MinPhoneLengthProperty); }
            set { SetValue(MinPhoneLengthProperty, value); }
        }

        public int MaxPhoneLength
        {
            get { return (int)GetValue(MaxPhoneLengthProperty); }
            set { SetValue(MaxPhoneLengthProperty, value); }
        }

        public bool ShowHint { get; set; }

        public bool Mandatory { get; set; }

        public CustomNumericEntry()
        {
            Keyboard = Keyboard.Numeric;

            TextChanged += (sender, e) =>
            {
                // Text set from Value already matches it, so only typed text changes Value.
                if (Value?.ToString() != e.NewTextValue)
                {
                    Value = e.NewTextValue;
                }
            };
        }
    }
}
