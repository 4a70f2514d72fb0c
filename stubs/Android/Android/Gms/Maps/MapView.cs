// Stand-in for Android.Gms.Maps.MapView and IOnMapReadyCallback (Xamarin.GooglePlayServices.Maps): the native map
// view, which hands its one GoogleMap to whoever asks for it.
using Android.Content;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapView : Views.View
    {
        private readonly GoogleMap _map = new GoogleMap();

        public MapView(Context context)
            : base(context)
        {
        }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => callback.OnMapReady(_map));
        }
    }
}
