// Stand-in for Xamarin.Forms.Maps' Pin, PinType and MapType: the values the app sets.
namespace Xamarin.Forms.Maps
{
    public enum PinType
    {
        Place
    }

    public enum MapType
    {
        Street
    }

    public class Pin
    {
        public string Address { get; set; }

        public string Label { get; set; }

        public PinType Type { get; set; }

        public Position Position { get; set; }
    }
}
