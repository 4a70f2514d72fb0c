/*
 * A Xamarin.Forms content view whose layout comes from compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.TobaccoMix
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ProductTobaccoMixPage : ContentView
  {
    /// <summary>
    /// InitializeComponent builds the children declared in XAML; without it the view stays empty.
    /// </summary>
    public ProductTobaccoMixPage() => this.InitializeComponent();
  }
}
