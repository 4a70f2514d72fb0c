// Stand-in for Android.Gms.Maps.Model's LatLng, PolylineOptions, Polyline, TileOverlayOptions, ITileProvider and
// Tile (Xamarin.GooglePlayServices.Maps): what a map line and a tile overlay are made of.
using System.Collections.Generic;

namespace Android.Gms.Maps.Model
{
    /// <summary>
    /// This stub keeps the coordinates private, unlike the Google Maps LatLng, which exposes
    /// Latitude and Longitude.
    /// </summary>
    public sealed class LatLng : Java.Lang.Object
    {
        private readonly double _latitude;
        private readonly double _longitude;

        public LatLng(double latitude, double longitude)
        {
            _latitude = latitude;
            _longitude = longitude;
        }
    }

    public sealed class PolylineOptions : Java.Lang.Object
    {
        private readonly List<LatLng> _points = new List<LatLng>();
        private int _color = unchecked((int)0xFF000000);

        public PolylineOptions InvokeColor(int color)
        {
            _color = color;
            return this;
        }

        public PolylineOptions Add(LatLng point)
        {
            _points.Add(point);
            return this;
        }
    }

    public sealed class Polyline : Java.Lang.Object
    {
        private readonly GoogleMap _map;

        internal Polyline(GoogleMap map)
        {
            _map = map;
        }

        public void Remove()
        {
            _map.Polylines.Remove(this);
        }
    }

    public interface ITileProvider
    {
        Tile GetTile(int x, int y, int zoom);
    }

    public sealed class Tile : Java.Lang.Object
    {
        private readonly int _width;
        private readonly int _height;
        private readonly byte[] _data;

        public Tile(int width, int height, byte[] data)
        {
            _width = width;
            _height = height;
            _data = data;
        }
    }

    public sealed class TileOverlayOptions : Java.Lang.Object
    {
        private ITileProvider _tileProvider;

        public TileOverlayOptions InvokeTileProvider(ITileProvider tileProvider)
        {
            _tileProvider = tileProvider;
            return this;
        }
    }
}
