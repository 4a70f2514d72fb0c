using Xamarin.Forms.Maps;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Custom map.
    /// </summary>
    public class CustomMap: Map
    {
        /// <summary>
        /// Gets or sets a value indicating this instance is pin routes.
        /// </summary>
        /// <value><c>true</c> if route pins; otherwise, <c>false</c>.</value>
        public bool RoutePins { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Dorviro.Mobile.Infrastructure.CustomControls.CustomMap"/> class.
        /// </summary>
        public CustomMap()
        {
            // New maps start with route pins turned on; callers must clear the flag themselves to
            // turn them off.
            RoutePins = true;
        }
    }
}
