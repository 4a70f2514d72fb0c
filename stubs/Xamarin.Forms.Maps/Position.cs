// Stand-in for Xamarin.Forms.Maps' Position and MapSpan: a point, and a region around a centre.
namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            // Both values are stored as given; Xamarin.Forms.Maps clamps latitude to ±90 and
            // longitude to ±180.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }
    }
}
