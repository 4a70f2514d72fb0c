using Syncfusion.XForms.Pickers;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Custom date picker.
    /// </summary>
    public class CustomDatePicker: SfDatePicker
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Dorviro.Mobile.Infrastructure.CustomControls.CustomDatePicker"/> class.
        /// </summary>
        public CustomDatePicker()
        {
        }
    }
}
