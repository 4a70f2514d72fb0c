/*
 * A Xamarin.Forms base view exposing a two-way bindable Mandatory flag, with changes forwarded to
 * an instance handler.
 */
using System;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    public class BaseContentView : ContentView
    {
        /// <summary>
        /// The changed callback casts the sender to BaseContentView and passes the old and new
        /// values to MandatoryChanged; any other sender is skipped by the null-conditional call.
        /// </summary>
        public static readonly BindableProperty MandatoryProperty =
            BindableProperty.Create(nameof(Mandatory), typeof(Boolean), typeof(BaseContentView), null, BindingMode.TwoWay,
               null, (obj, old, newV) => (obj as BaseContentView)?.MandatoryChanged((bool)old, (bool)newV));

        public Boolean Mandatory
        {
            set => SetValue(MandatoryProperty, value);
            get => (Boolean)GetValue(MandatoryProperty);
        }

        private void MandatoryChanged(bool oldMandatory, bool newMandatory)
        {
           
        }
    }
}
