/*
 * Code-behind for a Xamarin.Forms content view whose layout comes entirely from its XAML markup.
 */
using Dorviro.Mobile.Infrastructure.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    public partial class CriteriaSlidersFieldView : ContentView
    {
        public CriteriaSlidersFieldView()
        {
            // Loads the XAML-defined children; without this call the view renders empty.
            InitializeComponent();
        }
    }
}
