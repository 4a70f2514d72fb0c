/*
 * Shows the address-first-line question when the bound interview view model's question text
 * changes: text longer than 20 characters makes the label visible, and shorter non-empty text
 * becomes the entry's placeholder.
 */
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using Dorviro.Mobile.Infrastructure;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyAddressFirstLine : ContentView
	{
		public SurveyAddressFirstLine()
		{
			InitializeComponent();

		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Only an InterviewBaseViewModel context gets the handler; other contexts leave the
			// view unchanged.
			if (BindingContext is InterviewBaseViewModel vm)
				vm.PropertyChanged += ViewModel_PropertyChanged;
		}


		void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (BindingContext is InterviewBaseViewModel)
			{

				var vm = BindingContext as InterviewBaseViewModel;

				if (e.PropertyName == nameof(vm.QuestionValueAddressFirstLine) && !string.IsNullOrEmpty(vm.QuestionValueAddressFirstLine))
				{
					// A 25-character question shows the label and leaves the placeholder as it
					// was; a 12-character one goes into the placeholder.
					if (vm.QuestionValueAddressFirstLine.Length > 20)
					{
						questionLbl.IsVisible = true;
					}
					else
						entry.Placeholder = vm.QuestionValueAddressFirstLine;
				}
			}

		}
	}
}
