using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Surface on which the platform shows the product's 3D scene.
    /// </summary>
    public class Custom3dControl : View
    {
    }
}
