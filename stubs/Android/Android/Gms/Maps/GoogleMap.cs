// Stand-in for Android.Gms.Maps.GoogleMap and UiSettings (Xamarin.GooglePlayServices.Maps): the map's lines, tile
// overlays, zoom limit and controls, kept as set.
using System.Collections.Generic;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public sealed class GoogleMap : Java.Lang.Object
    {
        internal readonly List<Polyline> Polylines = new List<Polyline>();
        private readonly List<TileOverlayOptions> _tileOverlays = new List<TileOverlayOptions>();
        private float _maxZoom = 21f;

        public bool MyLocationEnabled { get; set; }

        public UiSettings UiSettings { get; } = new UiSettings();

        /// <summary>
        /// This stub ignores the options, so their points and colour reach no line, unlike Google
        /// Maps, which draws the polyline from them.
        /// </summary>
        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(this);
            Polylines.Add(polyline);
            return polyline;
        }

        public void AddTileOverlay(TileOverlayOptions options)
        {
            _tileOverlays.Add(options);
        }

        public void SetMaxZoomPreference(float maxZoomPreference)
        {
            _maxZoom = maxZoomPreference;
        }
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        public bool CompassEnabled { get; set; }

        public bool MyLocationButtonEnabled { get; set; }

        public bool ZoomControlsEnabled { get; set; }
    }
}
