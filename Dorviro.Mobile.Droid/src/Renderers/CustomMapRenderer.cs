/*
 * Keeps a reference to the custom map's pin collection when the element is bound, then asks for
 * the native Google map asynchronously. On the first VisibleRegion change with at least one pin,
 * it draws one polyline through the pins in collection order and does not redraw it afterwards.
 * When the map is ready and the device lacks Internet access, it adds one tile overlay per file in
 * the documents "map" folder. Each overlay's tiles come from OfflineMapService. It also enables
 * the location, zoom and compass controls.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Droid.Renderers;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Storage.Services;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomMap), typeof(CustomMapRenderer))]
namespace Dorviro.Mobile.Droid.Renderers
{
	public class CustomMapRenderer : MapRenderer
	{
		public CustomMapRenderer() : base()
		{
		}

		/// <summary>
		/// Pins taken from the bound element; their order in this collection is the order of the
		/// polyline's vertices.
		/// </summary>
		private IList<Pin> routeCoordinates;
		/// <summary>
		/// Set once the polyline has been drawn; nothing in this class clears it, so later
		/// VisibleRegion changes leave the line as it is.
		/// </summary>
		private bool isDrawn;

		private Android.Gms.Maps.Model.Polyline _polyline;

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Map> e)
		{
			base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var customMapView = (CustomMap)e.NewElement;
                routeCoordinates = customMapView.Pins;
                // The renderer itself is the callback, so OnMapReady below runs once the native
                // map is available.
                Control.GetMapAsync(this);
            }
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			// Draws only once, and only when there is at least one pin; for example three pins
			// give a line of two segments.
			if(e.PropertyName.Equals("VisibleRegion") && !isDrawn && routeCoordinates.Count > 0)
			{
				// Removes any earlier line before adding the new one, so at most one polyline is
				// held.
				if (_polyline != null)
				{
					_polyline.Remove();
					_polyline = null;
				}

				var polylineOptions = new PolylineOptions();
				polylineOptions.InvokeColor(0x66FF0000);

				foreach (var pin in routeCoordinates)
				{
					polylineOptions.Add(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
				}

				_polyline = NativeMap.AddPolyline(polylineOptions);

				isDrawn = true;
			}
		}

		protected override void OnMapReady(GoogleMap map)
		{
			base.OnMapReady(map);

			// The offline tiles and the map controls below are set up only when access is not full
			// Internet; with a connection the map keeps its defaults.
			if(!HasConnection())
            {
                var fileSystem = DependencyResolver.Current.Get<IFileSystem>();
                string tilesPath = Path.Combine(fileSystem.DocumentsPath, "map");
                if (Directory.Exists(tilesPath))
                {
                    // Each file becomes its own overlay, and a file whose provider or overlay
                    // throws is skipped without stopping the loop.
                    var files = fileSystem.GetFilesInDirectory(tilesPath);
                    foreach (var file in files)
                    {
                        if (File.Exists(file))
                        {
                            try
                            {
                                var mapTileProvider = new TileProvider(file);
                                var tileOverlayOptions = new TileOverlayOptions()
                                    .InvokeTileProvider(mapTileProvider);
                                map.AddTileOverlay(tileOverlayOptions);
                                // The max zoom is set again for each file, so the last file that
                                // loads without error sets the limit.
                                map.SetMaxZoomPreference(mapTileProvider.MaxZoom);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                
                map.MyLocationEnabled = true;
                map.UiSettings.ZoomControlsEnabled = true;
                map.UiSettings.CompassEnabled = true;
                map.UiSettings.MyLocationButtonEnabled = true;
            }
        }

        private bool HasConnection()
        {
            // Only NetworkAccess.Internet counts as connected, so constrained or local-only access
            // is treated as offline.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

		/// <summary>
		/// Adapts OfflineMapService to the Google Maps tile provider interface, which asks for
		/// tiles by x, y and zoom.
		/// </summary>
		private class TileProvider : Java.Lang.Object, ITileProvider
        {
            private OfflineMapService _offlineMapService;

            public int MaxZoom
            {
                get
                {
                    return _offlineMapService.MaxResolution;
                }
            }

            public TileProvider(string path)
            {
                _offlineMapService = new OfflineMapService(path);
            }

            /// <summary>
            /// The Java runtime uses this constructor to wrap an existing native object, and it
            /// leaves the service null; GetTile then returns null.
            /// </summary>
            public TileProvider(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
                : base(handle, transfer)
            {

            }

            public Tile GetTile(int x, int y, int zoom)
            {
                if (_offlineMapService == null)
                    return null;
                
                // A null result means there is no tile to draw; otherwise the tuple's three items
                // are passed to Tile as width, height and data.
                var tileData = _offlineMapService.GetTile(x, y, zoom, true);
                if (tileData == null)
                    return null;
                return new Tile(tileData.Item1, tileData.Item2, tileData.Item3);
            }
        }
	}
}
