/*
 * Extends the text entry with two two-way bindable properties, a double Value and an int
 * DecimalDigits, whose change callbacks pass the old and new values to private instance methods. A
 * change to Value re-registers the entry's own TextChanged handler, which the constructor first
 * attaches, so that handler stays subscribed exactly once. DecimalDigits changes are routed to
 * DecimalDigitsChanged.
 */
using Dorviro.Mobile.Core.Models;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Custom decimal entry.
    /// </summary>
    public class CustomDecimalEntry: Entry
    {
        /// <summary>
        /// The value property.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create("Value", typeof(double), typeof(CustomDecimalEntry), null, BindingMode.TwoWay, null,
                                    (obj, old, newV) =>
                                    {
                                        // The cast gives null when the bindable object is not a
                                        // CustomDecimalEntry, so the null-conditional call below
                                        // does nothing in that case.
                                        CustomDecimalEntry control = obj as CustomDecimalEntry;

                                        // A new value that is not a double stops here, before the
                                        // unboxing casts, and ValueChanged is not called.
                                        if (!(newV is double))
                                            return;

                                        double oldVal = (double)old;
                                        double newVal = (double)newV;

                                        control?.ValueChanged(oldVal, newVal);
                                    });

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        void ValueChanged(double oldValue, double newValue)
        {
            // Removing before adding keeps exactly one subscription; adding alone would attach one
            // more handler on every Value change, and the handler would then run several times per
            // keystroke.
            this.TextChanged -= CustomDecimalEntry_TextChanged;
            this.TextChanged += CustomDecimalEntry_TextChanged;
        }

        /// <summary>
        /// The decimal digits property.
        /// </summary>
        public static readonly BindableProperty DecimalDigitsProperty =
            BindableProperty.Create("DecimalDigits", typeof(int), typeof(CustomDecimalEntry), null, BindingMode.TwoWay, null,
                                    (obj, old, newV) =>
                                    {
                                        CustomDecimalEntry control = obj as CustomDecimalEntry;

                                        // A non-int new value returns before the casts, so
                                        // DecimalDigitsChanged only ever receives ints.
                                        if (!(newV is int))
                                            return;

                                        int oldVal = (int)old;
                                        int newVal = (int)newV;

                                        control?.DecimalDigitsChanged(oldVal, newVal);
                                    });

        /// <summary>
        /// Gets or sets the decimal digits.
        /// </summary>
        /// <value>The decimal digits.</value>
        public int DecimalDigits
        {
            get => (int)GetValue(DecimalDigitsProperty);
            set => SetValue(DecimalDigitsProperty, value);
        }

        void DecimalDigitsChanged(int oldDecimalDigits, int newDecimalDigits)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Dorviro.Mobile.Infrastructure.CustomControls.CustomDecimalEntry"/> class.
        /// </summary>
        public CustomDecimalEntry()
        {
            // This is the first subscription; ValueChanged relies on it being present when it
            // removes and re-adds the handler.
            this.TextChanged += CustomDecimalEntry_TextChanged;
        }

        void CustomDecimalEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
