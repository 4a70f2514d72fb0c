/*
 * Turns what the user drew on the end-of-interview signature pad into a Base64 PNG string on the
 * bound interview view model, or null when nothing was drawn. Validating also subscribes to the
 * view model's SurveySaved event. When that event reports success, the pad is cleared and the
 * handler unsubscribes itself.
 */
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureAtEndFieldView : ContentView
    {
        public SignatureAtEndFieldView()
        {
            this.InitializeComponent();

           

        }



        /// <summary>
        /// Saves the Capture Signature
        /// </summary>
        /// <returns>Returns a Task</returns>
        public async Task ValidateSignatureField()
        {
            var viewModel = BindingContext as InterviewBaseViewModel;

            // A blank pad sets the value to null, so any earlier signature is not kept.
            if (signatureAtEndPad.IsBlank)
            {
                viewModel.SignatureAtEnd = null;
            }
            else
            {
                // The PNG stream is copied into memory so its bytes can be Base64-encoded in one
                // call.
                using (Stream stream = await signatureAtEndPad.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png))
                {
                    var memoryStream = new MemoryStream();
                    stream.CopyTo(memoryStream);

                    byte[] bytes = memoryStream.ToArray();

                    viewModel.SignatureAtEnd = Convert.ToBase64String(bytes, 0, bytes.Length);
                }
            }

            // The pad is cleared only after the save reports its outcome, not at validation time.
            viewModel.SurveySaved += this.ClearSignaturePad;
        }


        /// <summary>
        /// Clears the signature pad
        /// </summary>
        /// <param name="surveySaved">Survey saved successfully</param>
        private void ClearSignaturePad(bool surveySaved)
        {
            // On a failed save the drawing stays and the handler remains subscribed.
            if (surveySaved)
            {
                try
                {
                    this.signatureAtEndPad.Clear();
                }
                catch (Exception ex)
                {
                    // A failure to clear is logged as a warning event and not rethrown.
                    Analytics.TrackEvent("WARNING", new Dictionary<string, string> { { "Message", $"Clear signature pad:{ex.Message}" } });
                }
                finally
                {
                    var viewModel = BindingContext as InterviewBaseViewModel;

                    // Unsubscribing in finally stops this handler from running again on a later
                    // save, even when clearing threw.
                    viewModel.SurveySaved -= this.ClearSignaturePad;
                }
            }

        }

    }
}
