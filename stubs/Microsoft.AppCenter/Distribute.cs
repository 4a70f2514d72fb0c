// Stand-in for the Microsoft.AppCenter.Distribute namespace: the app only imports it, so it holds nothing
// but this marker, which makes the namespace exist.
namespace Microsoft.AppCenter.Distribute
{
    internal static class NamespaceMarker
    {
    }
}
