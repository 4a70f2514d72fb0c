/*
 * Shows a stocked product as a Xamarin.Forms view, dimming the product image to 0.2 opacity while
 * the bound product is unavailable, re-applying this whenever IsAvailable changes, and forwarding
 * taps to the product's ClickCommand.
 */
using Dorviro.Mobile.Infrastructure;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Stock.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Stock
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockProductView : ContentView
    {
        public StockProductView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A binding context that is not a ProductWithStock, including null, leaves the image
        /// opacity as it was.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var product = this.BindingContext as ProductWithStock;
            if (product != null)
            {
                imgProduct.Opacity = product.IsAvailable ? 1 : 0.2;

                // The callback returns an already completed task because it has no asynchronous
                // work to do.
                product.RegisterChange(nameof(ProductWithStock.IsAvailable), () =>
                {
                    imgProduct.Opacity = product.IsAvailable ? 1 : 0.2;
                    return Task<int>.FromResult(0);
                });
            }
        }

        private void ProductClicked(object sender, EventArgs e)
        {
            var product = this.BindingContext as ProductWithStock;
            if (product != null)
            {
                // If the product has no ClickCommand, the tap does nothing.
                product.ClickCommand?.Execute(null);
            }
        }
    }
}
