/*
 * A XAML-compiled content view (not a Page) for a product image gallery, whose code-behind only
 * builds the markup's elements.
 */
using Dorviro.Mobile.Data.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorviro.Mobile.Storage.Core;
using Syncfusion.SfRotator.XForms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.ImageGallery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductImageGalleryPage : ContentView
    {
        #region Public Constructors

        public ProductImageGalleryPage()
        {
            // Generated from the XAML; named elements are null until this call creates them.
            InitializeComponent();
        }

        #endregion
    }
}
