/*
 * Xamarin.Forms content view whose layout comes entirely from its paired XAML markup.
 */
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    public partial class UnderAgeVerificationFieldView : ContentView
    {
        public UnderAgeVerificationFieldView()
        {
            // Builds the XAML-declared child elements, so it must run before they are accessed.
            InitializeComponent();
        }
    }
}
