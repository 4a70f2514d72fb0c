/*
 * Xamarin.Forms page whose layout is declared in XAML and compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Information
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationPage : ContentPage
    {
        public InformationPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
