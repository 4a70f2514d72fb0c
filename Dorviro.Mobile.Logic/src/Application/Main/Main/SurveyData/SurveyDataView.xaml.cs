/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from its build-time-compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main.SurveyData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyDataView : ContentView
    {
        public SurveyDataView()
        {
            // Builds the XAML-declared children; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
