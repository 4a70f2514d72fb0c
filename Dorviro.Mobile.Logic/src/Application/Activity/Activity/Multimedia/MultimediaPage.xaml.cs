/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Multimedia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultimediaPage : ContentPage
    {
		public MultimediaPage()
		{
			// Loads the XAML-defined controls; named elements are unset until this runs.
			InitializeComponent();
		}
     }
}
