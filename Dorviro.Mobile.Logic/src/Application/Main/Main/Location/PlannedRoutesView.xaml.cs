/*
 * Keeps a map of planned routes in step with its view model, placing one pin per ambassador
 * account that has coordinates. When the binding context changes, the view subscribes to the view
 * model's property changes. When the account list changes, the handler rebuilds the pins, centres
 * the map on the first pin and shows the map only if the list has entries.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Main.Main.Location
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlannedRoutesView: ContentView
    {
        public PlannedRoutesView()
        {
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var viewModel = BindingContext as PlannedRoutesViewModel;
            if (viewModel != null)
            {
                // This subscription is what lets later account-list changes redraw the map.
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewModel = BindingContext as PlannedRoutesViewModel;
            // Only changes to AmbassadorAccountsToShow rebuild the pins; other property changes
            // are ignored.
            if (e.PropertyName == nameof(viewModel.AmbassadorAccountsToShow))
            {
                routesMap.Pins.Clear();

                if (viewModel.AmbassadorAccountsToShow.Count > 0)
                {
                    foreach (var account in viewModel.AmbassadorAccountsToShow)
                    {
                        // An account with a null Account, or a latitude or longitude of exactly
                        // zero, gets no pin.
                        if (account.Account != null && account.Account.Longitude != 0 && account.Account.Latitude != 0)
                        {
                            routesMap.Pins.Add(new Xamarin.Forms.Maps.Pin()
                            {
                                Address = string.Join(", ", account.Account.Address, account.Account.PostalCode, account.Account.MunicipalityName),
                                Label = account.Account.Name,
                                Type = Xamarin.Forms.Maps.PinType.Place,
                                Position = new Xamarin.Forms.Maps.Position(account.Account.Latitude, account.Account.Longitude)
                            });
                        }
                    }
                    var zoomLevel = 12;
                    // 360 / 2^12 = 360 / 4096 ≈ 0.0879 degrees, used as both the latitude and
                    // longitude span.
                    var latlongDegrees = 360 / (Math.Pow(2, zoomLevel));
                    if (routesMap.Pins.Count > 0)
                    {
                        routesMap.MoveToRegion(new Xamarin.Forms.Maps.MapSpan(routesMap.Pins[0].Position, latlongDegrees, latlongDegrees));
                    }
                }

                // Visibility follows the account count, not the pin count, so the map still shows
                // when every account was skipped.
                routesMap.IsVisible = viewModel.AmbassadorAccountsToShow.Count > 0;
            }
        }
    }
}
