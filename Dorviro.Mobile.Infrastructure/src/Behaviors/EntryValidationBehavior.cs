/*
 * When a CustomEntry loses focus, validates its text through the binding context's
 * ValidateProperty for PropertyName, then sets HasError and shows the first error message.
 */
using System.Linq;
using Dorviro.Mobile.Core.Application.ViewModels;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.Behaviors
{
    public class EntryValidationBehavior : Behavior<CustomEntry>
    {
        private CustomEntry _entry;

        public string PropertyName { get; set; }

        protected override void OnAttachedTo(CustomEntry bindable)
        {
            bindable.Unfocused += Entry_Unfocused;
            
            base.OnAttachedTo(bindable);
            
            _entry = bindable;
        }
        
        private void Entry_Unfocused(object sender, FocusEventArgs args)
        {
            var text = _entry.Text;

            // Without a validatable binding context, the current error state is left as it is.
            if (!(_entry.BindingContext is IValidatableObject vm)) return;

            var results = vm.ValidateProperty(text, PropertyName);

            // Null or empty results clear HasError; ErrorText keeps its last value.
            if (results == null || results.Count() == 0)
            {
                _entry.HasError = false;
                
                return;
            }

            _entry.HasError = true;
            // Only the first result's message is shown.
            _entry.ErrorText = results.First().ErrorMessage;
        }

        protected override void OnDetachingFrom(CustomEntry bindable)
        {
            bindable.Unfocused -= Entry_Unfocused;

            base.OnDetachingFrom(bindable);

            bindable = null;
        }
    }
}
