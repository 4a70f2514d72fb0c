/*
 * Lets a user draw a signature in a Xamarin.Forms view and exposes it as a two-way bindable
 * string. After each finished stroke, the pad is exported as a PNG and stored in Signature as
 * base64, or as an empty string when the pad is blank. When Signature is set to null or empty, the
 * pad is cleared, so a bound view model can reset the drawing.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SignaturePad.Forms;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Questionnarie
{
    public partial class SignatureControl : ContentView
    {
        /// <summary>
        /// Only a null or empty value acts here; a non-empty value leaves the pad unchanged.
        /// </summary>
        private void SignatureChanged(string oldSignature, string newSignature)
        {
            if (string.IsNullOrEmpty(newSignature))
            {
                signaturePad.Clear();
            }
        }

        public static readonly BindableProperty SignatureProperty = BindableProperty.Create(
            propertyName: "Signature",
            returnType: typeof(string),
            declaringType: typeof(SignatureControl),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (obj, old, newV) =>
            {
                var control = obj as SignatureControl;
                if (newV is string || newV == null)
                {
                    control?.SignatureChanged((string)old, (string)newV);
                }
            });
        public string Signature
        {
            get { return (string)GetValue(SignatureProperty); }
            set { SetValue(SignatureProperty, value); }
        }

        /// <summary>
        /// Runs after every stroke, so Signature always reflects the whole drawing so far.
        /// </summary>
        async void Handle_StrokeCompleted(object sender, EventArgs e)
        {
            await GetSign();
        }

        private async Task GetSign()
        {
            if (signaturePad.IsBlank)
            {
                // Setting an empty string goes back through SignatureChanged, which clears the
                // already blank pad.
                Signature = string.Empty;
            }
            else
            {
                using (var stream = await signaturePad.GetImageStreamAsync(SignatureImageFormat.Png, backgroundColor: true, includeWatermark: true))
                {
                    // The PNG is read into a buffer sized to the stream's length before being
                    // base64-encoded.
                    var imageData = new byte[stream.Length];
                    stream.Read(imageData, 0, (int)stream.Length);
                    this.Signature = Convert.ToBase64String(imageData, 0, imageData.Length);
                }
            }
        }

        public SignatureControl()
        {
            InitializeComponent();
        }
    }
}
