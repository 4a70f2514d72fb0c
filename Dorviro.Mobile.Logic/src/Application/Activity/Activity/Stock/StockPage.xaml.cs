/*
 * A Xamarin.Forms content page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Stock
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockPage : ContentPage
    {
        public StockPage()
        {
            // Builds the XAML-defined controls, so named elements are null before this runs.
            InitializeComponent();
        }
    }
}
