/*
 * Hosts a start-of-interview signature pad tied to an InterviewBaseViewModel set as
 * BindingContext. The pad is wiped when the view model's AgeGroup turns Invalid. The drawing
 * reaches the view model only when ValidateSignatureField is awaited, which stores it as Base64
 * PNG text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Enumerations.Reporting;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureAtStartFieldView {
        #region Constructor

        public SignatureAtStartFieldView() {
            InitializeComponent();
        }

        #endregion

        #region Methods

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            // Other binding contexts leave the pad unlinked from property changes.
            if (BindingContext is InterviewBaseViewModel viewModel) {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            InterviewBaseViewModel viewModel = sender as InterviewBaseViewModel;
            // Only an AgeGroup change to Invalid clears the pad; other changes keep the signature.
            if (e.PropertyName == "AgeGroup" && viewModel.AgeGroup == AgeGroup.Invalid) {
                try {
                    signatureAtStartPad.Clear();
                } catch (Exception ex) {
                    // A failed clear becomes a WARNING analytics event instead of escaping the
                    // handler.
                    Analytics.TrackEvent("WARNING", new Dictionary<string, string> { { "Message", "Clear signature pad:" + ex.Message } });
                }
            }
        }

        public async Task ValidateSignatureField() {
            InterviewBaseViewModel viewModel = BindingContext as InterviewBaseViewModel;
            // A blank pad stores null, not encoded text, marking that nothing was drawn.
            if (signatureAtStartPad.IsBlank) {
                viewModel.SignatureAtStart = null;
            } else {
                using (Stream file = await signatureAtStartPad.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, true, true)) {
                    byte[] bytes = new byte[(int)file.Length];
                    file.Read(bytes, 0, (int)file.Length);

                    viewModel.SignatureAtStart = Convert.ToBase64String(bytes, 0, bytes.Length);
                }
            }
        }
        #endregion
    }
}
