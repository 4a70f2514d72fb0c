namespace Dorviro.Mobile.Logic.Themes
{    
    public partial class DarkTheme : Xamarin.Forms.ResourceDictionary
    {     
        public DarkTheme()
        {
            // Loads the keys declared in DarkTheme.xaml; without it, the dictionary stays empty.
            InitializeComponent();
        }
    }
}
