/*
 * Routing effect looked up by its resolution ID, carrying an error message for the platform
 * implementation.
 */
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.Effects
{
    public class PickerEffect : RoutingEffect
    {
        public string ErrorMessage { get; set; }
        public PickerEffect(string errorMessage) : base("CustomEffects.CustomPickerEffect")
        {
            ErrorMessage = errorMessage;
        }
    }
}
