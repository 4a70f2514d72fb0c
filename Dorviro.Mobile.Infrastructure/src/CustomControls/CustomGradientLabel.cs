using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Custom gradient label.
    /// </summary>
    public class CustomGradientLabel: Label
    {
        /// <summary>
        /// Gets or sets the color of the start.
        /// </summary>
        /// <value>The color of the start.</value>
        public Color StartColor { get; set; }
        /// <summary>
        /// Gets or sets the color of the end.
        /// </summary>
        /// <value>The color of the end.</value>
        public Color EndColor { get; set; }

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        /// <value>The orientation.</value>
        public StackOrientation Orientation { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Dorviro.Mobile.Infrastructure.CustomControls.CustomGradientLabel"/> class.
        /// </summary>
        public CustomGradientLabel()
        {
            
        }
    }
}
