// Stand-in for Syncfusion's SfDatePicker (Syncfusion.SfPicker.XForms, kept in Syncfusion.Core.XForms
// here): a plain Xamarin.Forms view; this app only derives from it.
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public class SfDatePicker : View
    {
    }
}
