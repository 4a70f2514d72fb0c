/*
 * Holds one dashboard row, a product name and its survey total, and each setter raises a
 * property-change notification so bound views refresh.
 */
using Dorviro.Mobile.Core.ViewModels;

namespace Dorviro.Mobile.Logic.Application.Main.Main.SurveyDashboard.Model
{
    public class SurveyDashboardActivityModel : BindableViewModel
    {
        private string _productName;
        private string _total;

        public string ProductName
        {
            get => _productName;
            set
            {
                _productName = value;
                OnPropertyChanged(nameof(ProductName));
            }
        }

        /// <summary>
        /// Kept as text, so callers format the number before setting it.
        /// </summary>
        public string Total
        {
            get => _total;
            set
            {
                _total = value;
                OnPropertyChanged(nameof(Total));
            }
        }
    }
}
