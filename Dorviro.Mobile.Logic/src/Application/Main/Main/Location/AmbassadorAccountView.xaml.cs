/*
 * Code-behind for a Xamarin.Forms view whose whole content is declared in XAML compiled at build
 * time.
 */
using Dorviro.Mobile.Infrastructure.Converters;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main.Location
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AmbassadorAccountView : ContentView
	{
		public AmbassadorAccountView()
		{
			// Builds the XAML-declared children; without it the view stays empty.
			InitializeComponent();
		}
	}
}
