using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPopup
    {
        /// <summary>
        /// The base type is PopupPage, declared in the XAML root; the caller sets an InfoViewModel
        /// as BindingContext.
        /// </summary>
        public InfoPopup()
        {
            InitializeComponent();
        }
    }
}
