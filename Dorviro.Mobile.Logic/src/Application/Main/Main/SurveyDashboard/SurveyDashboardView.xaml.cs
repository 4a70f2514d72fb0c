/*
 * Code-behind for the dashboard view; its constructor only loads the compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main.SurveyDashboard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SurveyDashboardView : ContentView
	{
		public SurveyDashboardView()
		{
			InitializeComponent();
		}
	}
}
