/*
 * Holds a list of products to show, along with a selected product and a selected position. The
 * constructor copies the given collection into a new ObservableCollection. Adding or removing
 * items in the caller's collection later does not change ProductsToShow, though both lists hold
 * the same Product objects. ProductsToShow and PositionSelected raise PropertyChanged when
 * assigned; ProductSelected only stores its value.
 */
using System.Collections.ObjectModel;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Services;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.ConsumerProfile
{
    using Product = Dorviro.Mobile.Data.Entities.Models.Product;

    class SelectCurrentProductViewModel : BindableViewModel
    {
        private ObservableCollection<Product> _productsToShow = new ObservableCollection<Product>();
        public ObservableCollection<Product> ProductsToShow 
        { 
            get => _productsToShow; 
            set
            {
                _productsToShow = value;
                OnPropertyChanged(nameof(ProductsToShow));
            }
        }

        private Product _productSelected;
        public Product ProductSelected
        {
            get => _productSelected;
            set
            {
                _productSelected = value;
            }
        }
        private int _positionSelected;

        public int PositionSelected
        {
            get => _positionSelected;
            set
            {
                _positionSelected = value;
                OnPropertyChanged(nameof(PositionSelected));
            }
        }

        public SelectCurrentProductViewModel(ObservableCollection<Product> products)
        {
            // A null products argument makes this throw, because the ObservableCollection copy
            // constructor rejects null.
            ProductsToShow = new ObservableCollection<Product>(products);

        }
    }
}
