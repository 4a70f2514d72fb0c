/*
 * Steps a quantity shown in the IncQty text up or down by one on taps, and keeps the binding
 * context as an IncentiveModel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Conclusion
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IncentiveDataView : ContentView
	{
		IncentiveModel ViewModel;
		public IncentiveDataView ()
		{
			InitializeComponent ();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			InitSegmentedControlOptionsTexts();
		}
		public void InitSegmentedControlOptionsTexts()
		{
			// Null when the binding context is not an IncentiveModel.
			ViewModel = BindingContext as IncentiveModel;
		}

		void TapGestureRecognizer_SubstractTapped(object sender, EventArgs e)
		{
			int currentQTY;
			// Non-numeric text is left as is.
			if (Int32.TryParse(IncQty.Text, out currentQTY))
			{
				// Zero is the floor: "1" becomes "0", and "0" stays "0".
				if (currentQTY > 0)
				{
					IncQty.Text = (--currentQTY).ToString();
				}
			}
		}

		void TapGestureRecognizer_IncreaseTapped(object sender, EventArgs e)
		{
			int currentQTY;
			if (Int32.TryParse(IncQty.Text, out currentQTY))
			{
				// No upper bound is enforced.
				IncQty.Text = (++currentQTY).ToString();
			}
		}
	}
}
