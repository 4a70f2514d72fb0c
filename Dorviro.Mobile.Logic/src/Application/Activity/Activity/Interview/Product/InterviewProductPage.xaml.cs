/*
 * Code-behind of the product page: the constructor loads the compiled XAML layout, which holds all
 * its content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterviewProductPage : ContentPage
    {
        public InterviewProductPage()
        {
            InitializeComponent();
        }
    }
}
