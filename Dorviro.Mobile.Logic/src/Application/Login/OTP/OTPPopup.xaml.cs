using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Login.OTP
{
    /// <summary>
    /// The phone verification asked before each interview; its context is an OTPViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPPopup
    {
        public OTPPopup()
        {
            InitializeComponent();
        }
    }
}
