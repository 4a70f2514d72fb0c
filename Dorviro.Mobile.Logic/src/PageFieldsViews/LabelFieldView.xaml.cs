/*
 * Code-behind for a XAML-defined view; its constructor only loads the compiled markup.
 */
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Dorviro.Mobile.Logic.PageFieldsViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LabelFieldView : ContentView	
	{
        public LabelFieldView()
        {
            // Builds the XAML-declared children; without this call the view renders empty.
            InitializeComponent();
        }
    }
}
