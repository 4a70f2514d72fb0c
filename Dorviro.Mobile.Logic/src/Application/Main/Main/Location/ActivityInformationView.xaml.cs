using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main.Location
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityInformationView : ContentView
    {
        /// <summary>
        /// The host supplies the BindingContext: an ActivityInformationViewModel.
        /// </summary>
        public ActivityInformationView()
        {
            InitializeComponent();
        }
    }
}
