/*
 * Drives a phone-number field from a DQViewModel. Once bound, it listens for PropertyChanged and
 * updates the question label, the entry hint and the phone-code entry when QuestionText or
 * IsMandatory change; values set before binding are not applied.
 */
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PhoneFieldView : ContentView
	{
		public PhoneFieldView()
		{
			InitializeComponent();
			
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A handler is added each time the context becomes a DQViewModel; other context types
            // add none.
            if (this.BindingContext is DQViewModel viewModel)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }

        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is DQViewModel viewModel)
            {
                switch (e.PropertyName)
                {
                    case "QuestionText":
                        if (!String.IsNullOrEmpty(viewModel.QuestionText))
                        {
                            // Text over 20 characters shows the separate label, while 1 to 20
                            // characters become the placeholder (a 12-character question becomes
                            // the hint). Null or empty text changes nothing.
                            if (viewModel.QuestionText.Length > 20)
                            {
                                questionLbl.IsVisible = true;
                            }
                            else
                            {
                                entry.ShowHint = true;
                                entry.Placeholder =   viewModel.QuestionText;
                            }
                        }
                        break;
                    case "IsMandatory":
                        // A false value does not clear an earlier mandatory mark.
                        if (viewModel.IsMandatory)
                        {
                            entryPhoneCode.MarkMandatory();
                        }
                        break;
                }
            }
        }
    }
}
