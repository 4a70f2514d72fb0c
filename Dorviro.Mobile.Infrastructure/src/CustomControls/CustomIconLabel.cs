using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Custom icon label.
    /// </summary>
    public class CustomIconLabel: Label
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Dorviro.Mobile.Infrastructure.CustomControls.CustomIconLabel"/> class.
        /// </summary>
        public CustomIconLabel()
        {
            // The icon font has to be registered by the app under this exact family name for the
            // glyphs to show.
            FontFamily = "121iconfonts";
            FontSize = 18;
        }
    }
}
