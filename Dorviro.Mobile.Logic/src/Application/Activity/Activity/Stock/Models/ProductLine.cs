/*
 * Holds one heading of the stock screen: a sub-brand's name and colour with its products, plus
 * Group, the position the group was built in, and OrderStock, the key the screen's list of lines
 * is sorted by.
 */
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Stock.Models
{
    public class ProductLine
    {
        public int Group { get; set; }
        public int OrderStock { get; set; }
        public string BrandName { get; set; }
        public Color BrandColor { get; set; }
        public ObservableCollection<ProductWithStock> ProductsByBrand { get; set; }

        public ProductLine()
        {
        }

        public ProductLine(string brandName, IEnumerable<ProductWithStock> productsByBrand, int group, int orderStock, Color brandColor)
        {
            BrandName = brandName;
            // The items are copied into a new collection, so the caller may clear and reuse its
            // source list afterwards, as the stock list builder does.
            ProductsByBrand = new ObservableCollection<ProductWithStock>(productsByBrand);
            Group = group;
            OrderStock = orderStock;
            BrandColor = brandColor;
        }
    }

}
