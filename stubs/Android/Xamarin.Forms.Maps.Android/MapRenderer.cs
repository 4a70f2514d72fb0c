// Stand-in for Xamarin.Forms.Maps.Android's MapRenderer: a Forms Map shown in a MapView; once the view hands over
// its GoogleMap it is NativeMap and OnMapReady runs.
using Android.Gms.Maps;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : ViewRenderer<Map, MapView>, IOnMapReadyCallback
    {
        public MapRenderer()
        {
        }

        protected GoogleMap NativeMap { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new MapView(Context));
            }
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap)
        {
            NativeMap = googleMap;
            OnMapReady(googleMap);
        }
    }
}
