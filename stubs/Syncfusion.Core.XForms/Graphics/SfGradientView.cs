// Stand-in for Syncfusion's SfGradientView (Syncfusion.Core.XForms): a plain Xamarin.Forms view; this
// app sets only its opacity.
using Xamarin.Forms;

namespace Syncfusion.XForms.Graphics
{
    public class SfGradientView : View
    {
    }
}
