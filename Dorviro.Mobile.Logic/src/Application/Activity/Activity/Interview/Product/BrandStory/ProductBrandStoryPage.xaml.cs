/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.BrandStory
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProductBrandStoryPage : ContentView
	{
		public ProductBrandStoryPage ()
		{
			// Builds the XAML-declared elements, which cannot be used before this call.
			InitializeComponent ();
		}
	}
}
