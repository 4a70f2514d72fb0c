using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Conclusion
{
    /// <summary>
    /// Closes the current activity after the closing questions; its context is a
    /// CloseActivityViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CloseActivityPopup
    {
        public CloseActivityPopup()
        {
            InitializeComponent();
        }
    }
}
