/*
 * Code-behind for a XAML-defined Xamarin.Forms content view, compiled ahead of time, that only
 * builds its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ContentView = Xamarin.Forms.ContentView;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Stock
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockBrandView :ContentView
    {
        public StockBrandView()
        {
            // Loads the paired XAML; named elements from the markup stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
