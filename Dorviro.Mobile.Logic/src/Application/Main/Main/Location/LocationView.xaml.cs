/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main.Location
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationView : ContentView
    {
        #region Constructors

        public LocationView()
        {
            // Loads the XAML-declared content; without it the view shows nothing.
            InitializeComponent();
        }

        #endregion Constructors
    }
}
