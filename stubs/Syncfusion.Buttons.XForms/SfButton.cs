// Stand-in for Syncfusion's SfButton (Syncfusion.Buttons.XForms): a plain Xamarin.Forms Button; this
// app uses only members that Button has.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : Button
    {
    }
}
