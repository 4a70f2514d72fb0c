/*
 * Code-behind for a consent view that only loads its compiled XAML layout and adds no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyConsent : ContentView
    {
        public SurveyConsent()
        {
            InitializeComponent();
        }
    }
}
