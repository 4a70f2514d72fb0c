using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.ConsumerProfile
{
    /// <summary>
    /// Shows the consent letter to accept or reject; its context is a ConsentLetterViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsentLetterPopup
    {
        public ConsentLetterPopup()
        {
            InitializeComponent();
        }
    }
}
