// Stand-in for UrhoSharp's Urho.ApplicationOptions: there is no scene to load, so the assets folder is not kept.
namespace Urho
{
    public class ApplicationOptions
    {
        public ApplicationOptions(string assetsFolder)
        {
        }
    }
}
