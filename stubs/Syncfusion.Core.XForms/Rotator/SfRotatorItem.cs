// Stand-in for Syncfusion's SfRotatorItem (Syncfusion.SfRotator.XForms, kept in Syncfusion.Core.XForms here):
// a rotator item that carries the path of its image.
using Xamarin.Forms;

namespace Syncfusion.SfRotator.XForms
{
    public class SfRotatorItem : View
    {
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(SfRotatorItem));

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
