/*
 * Binds one product and its stock row to the stock screen. IsAvailable is read from the row's
 * OutOfStock flag and written through to it, and each write raises a change notice. The click
 * command flips it. A product with no stock row always shows as available, and flipping it stores
 * nothing.
 */
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using System.Windows.Input;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Stock.Models
{
    public class ProductWithStock : BindableViewModel
    {
        public string Name { get; set; }
        public bool IsAvailable
        {
            get
            {
                // With no row the product counts as available; otherwise OutOfStock true gives
                // false and false gives true.
                if (this.Stock == null)
                    return true;
                return !this.Stock.OutOfStock;
            }
            set
            {
                if (this.Stock != null)
                    this.Stock.OutOfStock = !value;
                this.OnPropertyChanged(nameof(IsAvailable));
            }
        }
        public string ImagePath { get; set; }

        public ICommand ClickCommand => new AsyncRelayCommand(OnClickAsyc, () => true, this);

        public Product Product { get; set; }
        public StockAnalysis Stock { get; set; }

        public System.Threading.Tasks.Task OnClickAsyc()
        {
            // Flipping through the setter updates the row and the binding together; a row with
            // OutOfStock true ends with it false.
            this.IsAvailable = !this.IsAvailable;

            if (this.Stock != null)
                this.Stock.OutOfStock = !this.IsAvailable;

            return System.Threading.Tasks.Task.FromResult(0);
        }
    }
}
