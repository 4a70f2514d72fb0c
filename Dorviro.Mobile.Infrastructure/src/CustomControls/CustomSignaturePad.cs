using SignaturePad.Forms;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Signature pad with a bindable Signature; the pages fill it from the pad's image.
    /// </summary>
    public class CustomSignaturePad : SignaturePadView
    {
        public static readonly BindableProperty SignatureProperty =
            BindableProperty.Create(nameof(Signature), typeof(string), typeof(CustomSignaturePad));

        public string Signature
        {
            get { return (string)GetValue(SignatureProperty); }
            set { SetValue(SignatureProperty, value); }
        }
    }
}
