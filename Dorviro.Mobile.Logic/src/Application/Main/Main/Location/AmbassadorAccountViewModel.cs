/*
 * A selectable row in a list of ambassador account stops, bound to a shared LocationViewModel.
 * Selecting a row clears the other rows in the same collection, then pushes this row's
 * municipality and account into the location view model, adding them to its option lists when no
 * option has the same name. Clearing a row clears the location view model's selected account. The
 * map command opens an external map search for the account, by coordinates when both are non-zero
 * and by address otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Xamarin.Essentials;

namespace Dorviro.Mobile.Logic.Application.Main.Main.Location
{
    using Account = Dorviro.Mobile.Data.Entities.Models.Account;

    public class AmbassadorAccountViewModel : BindableViewModel
    {
        /// <summary>
        /// The sibling collection this row belongs to, including itself; selecting this row clears
        /// all others in it.
        /// </summary>
        private readonly IEnumerable<AmbassadorAccountViewModel> _items;
        private readonly LocationViewModel _locationViewModel;
        private bool _selected;

        public AmbassadorAccountViewModel(IEnumerable<AmbassadorAccountViewModel> items, LocationViewModel locationViewModel)
        {
            _items = items;
            _locationViewModel = locationViewModel;
        }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                if (_selected)
                {
                    // Each sibling's setter runs with false and so sets AccountSelected to null
                    // before this row assigns its own account below.
                    foreach (var item in _items.Where(o => o != this))
                    {
                        item.Selected = false;
                    }

                    // Raised before MunicipalitySelected changes, so the location view model sees
                    // the flag while it handles that change.
                    _locationViewModel.SkipSelectedAccountUpdate = true;
                    if (Municipality != null)
                    {
                        // Matches by Name rather than reference, so an equal-named entry already
                        // in the list is not duplicated.
                        if (_locationViewModel.MunicipalitiesToShow.All(o => o.Name != Municipality.Name))
                        {
                            _locationViewModel.MunicipalitiesToShow.Add(Municipality);
                        }
                        _locationViewModel.MunicipalitySelected = Municipality;
                    }

                    if (Account != null)
                    {
                        if (_locationViewModel.AccountsToShow.All(o => o.Name != Account.Name))
                        {
                            _locationViewModel.AccountsToShow.Add(Account);
                        }
                        _locationViewModel.AccountSelected = Account;
                        _locationViewModel.AmbassadorAccountIdSelected = AmbassadorAccountId;
                    }
                }
                else
                {
                    _locationViewModel.AccountSelected = null;
                }

                OnPropertyChanged(nameof(Selected));
            }
        }

        public int AmbassadorRouteId { get; set; }

        public int AmbassadorAccountId { get; set; }

        public string AccountAddress { get; set; }

        public Account Account { get; set; }

        public Municipality Municipality { get; set; }

        public int AccountId { get; set; }

        public int Sequence { get; set; }

        public TimeSpan? ProposedTime { get; set; }

        public bool Navigated { get; set; }
        /// <summary>
        /// A new command instance is created on each read of the property.
        /// </summary>
        public ICommand SeeMapCommand => new AsyncRelayCommand(OnSeeMap);

        public async Task OnSeeMap()
        {
            if (Account == null)
            {
                return;
            }

            string location;
            // A zero in either coordinate counts as no position, so the query falls back to
            // address plus postal code.
            if (Account.Latitude == 0 || Account.Longitude == 0)
            {
                location = "http://maps.google.com/maps?q=" + Uri.EscapeDataString(Account.Address ?? string.Empty) + "," + Uri.EscapeDataString(Account.PostalCode ?? string.Empty);
            }
            else
            {
                // Formatting with en-US gives a period as the decimal separator whatever the
                // device culture, e.g. 51.5 rather than 51,5.
                location =
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "http://maps.google.com/maps?q=loc:{0},{1}({2})",
                        Account.Latitude.ToString(new CultureInfo("en-US")),
                        Account.Longitude.ToString(new CultureInfo("en-US")),
                        Account.Name ?? string.Empty);
            }

            // TryOpenAsync reports failure through its result, which is ignored here.
            await Launcher.TryOpenAsync(location);
        }
    }
}
