/*
 * Resource dictionary for a light theme, filled from its paired XAML markup.
 */
namespace Dorviro.Mobile.Logic.Themes
{    
    public partial class LightTheme : Xamarin.Forms.ResourceDictionary
    {     
        public LightTheme()
        {
            // Without this call, none of the XAML-defined resources are loaded.
            InitializeComponent();
        }
    }
}
