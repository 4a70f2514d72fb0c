using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Shared
{
    /// <summary>
    /// One tappable image of a strip; its context is an ImageEntry.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductDetailItemView : ContentView
    {
        public ProductDetailItemView()
        {
            InitializeComponent();
        }
    }
}
