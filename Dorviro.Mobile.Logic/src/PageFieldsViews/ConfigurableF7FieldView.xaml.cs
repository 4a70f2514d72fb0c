/*
 * Shows an interview view model's QuestionTextConfigurableF7 text either as the entry's
 * placeholder or, when it is longer than 20 characters, through the separate question label,
 * updating whenever that property changes.
 */
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Dorviro.Mobile.Core.Extensions;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Remote.Core.Models;
using Color = Xamarin.Forms.Color;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
	public partial class ConfigurableF7FieldView : ContentView
	{
		public ConfigurableF7FieldView()
		{
			InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// Only an InterviewBaseViewModel context is watched; any other context leaves the view
			// unsubscribed.
			if (BindingContext is InterviewBaseViewModel viewModel)
			{
				viewModel.PropertyChanged += ViewModel_PropertyChanged;
			}
		}

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (BindingContext is InterviewBaseViewModel)
			{
				var viewModel = BindingContext as InterviewBaseViewModel;

				// Property changes can be raised off the UI thread, so the control updates are
				// marshalled to the main thread.
				Device.BeginInvokeOnMainThread(() =>
				{
					if (e.PropertyName == "QuestionTextConfigurableF7" && !string.IsNullOrEmpty(viewModel.QuestionTextConfigurableF7))
					{
						// A 21-character question shows the label and blanks the placeholder; a
						// 20-character one becomes the placeholder itself.
						if (viewModel.QuestionTextConfigurableF7.Length > 20)
						{
							questionLbl.IsVisible = true;
							entry.Placeholder = string.Empty;
						}
						else
							entry.Placeholder = viewModel.QuestionTextConfigurableF7;
					}
				});
			}
		}
	}
}
