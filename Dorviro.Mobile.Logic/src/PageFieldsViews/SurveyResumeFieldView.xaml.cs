/*
 * Code-behind for a Xamarin.Forms content view whose layout is declared in XAML and compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyResumeFieldView : ContentView
    {
        public SurveyResumeFieldView()
        {
            // Loads the XAML-declared children, so they exist only after this call returns.
            InitializeComponent();
            
        }
    }
}
