// Stand-in for Syncfusion's SfRangeSlider, SnapsTo and ValueEventArgs (Syncfusion.SfRangeSlider.XForms,
// kept in Syncfusion.Core.XForms here): a plain Xamarin.Forms view with the members this app uses.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfRangeSlider.XForms
{
    public enum SnapsTo
    {
        None
    }

    public class ValueEventArgs : EventArgs
    {
        public float Value { get; set; }
    }

    public class SfRangeSlider : View
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRangeSlider), 0d, BindingMode.TwoWay);

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double StepFrequency { get; set; }

        public SnapsTo SnapsTo { get; set; }
    }
}
