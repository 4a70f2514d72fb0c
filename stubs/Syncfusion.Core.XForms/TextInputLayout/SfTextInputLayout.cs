// Stand-in for Syncfusion's SfTextInputLayout, ContainerType and LabelStyle (Syncfusion.Core.XForms): a
// plain Xamarin.Forms view around its input view, with the members this app sets.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType
    {
        Filled
    }

    public class LabelStyle
    {
        public double FontSize { get; set; }
    }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public View InputView
        {
            get { return Content; }
            set { Content = value; }
        }

        public string Hint { get; set; }

        public ContainerType ContainerType { get; set; }

        public bool ReserveSpaceForAssistiveLabels { get; set; }

        public LabelStyle HintLabelStyle { get; set; }
    }
}
