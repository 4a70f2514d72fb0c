// Stand-in for UrhoSharp's Urho.Forms and Urho.Resources namespaces: the app only imports them, so each holds
// nothing but a marker, which makes the namespace exist.
namespace Urho.Forms
{
    internal static class NamespaceMarker
    {
    }
}

namespace Urho.Resources
{
    internal static class NamespaceMarker
    {
    }
}
