// TEMP stand-in for Urho.Application and Urho.ApplicationOptions, only so UrhoSurfacePlaceholder compiles until
// stubs/Urho is referenced.
namespace Urho
{
    public class ApplicationOptions
    {
        public ApplicationOptions(string assetsFolder)
        {
        }
    }

    public class Application
    {
        public Application(ApplicationOptions options)
        {
        }
    }
}
