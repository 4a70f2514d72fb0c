/*
 * Code-behind for a Xamarin.Forms content view whose layout is declared in XAML.
 */
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
	public partial class IncentivesFieldView : ContentView
	{
		public IncentivesFieldView()
		{
			// Builds the XAML-declared content; named elements are null before this call.
			InitializeComponent();
		}
	}
}
