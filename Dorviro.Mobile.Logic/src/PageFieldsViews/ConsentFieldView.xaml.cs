/*
 * Code-behind for a Xamarin.Forms view whose content is defined in XAML.
 */
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    public partial class ConsentFieldView : ContentView
    {
        public ConsentFieldView()
        {
            // Loads the paired XAML markup, building this view's child elements.
            InitializeComponent();
        }
    }
}
