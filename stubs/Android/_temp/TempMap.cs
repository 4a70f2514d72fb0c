// TEMP stand-in for Xamarin.Forms.Maps.Map, only so MapRenderer compiles until stubs/Xamarin.Forms.Maps is referenced.
namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
    }
}
