using Dorviro.Mobile.Core.Models;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Custom label.
    /// </summary>
    public class CustomLabel: Label
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Dorviro.Mobile.Infrastructure.CustomControls.CustomLabel"/> class.
        /// </summary>
        public CustomLabel()
        {
        }
    }
}
