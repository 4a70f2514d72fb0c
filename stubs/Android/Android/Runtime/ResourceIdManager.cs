// Stand-in for Android.Runtime.ResourceIdManager (Mono.Android): Resource.Designer.cs calls it; there are no
// library resource ids to renumber on this stand-in device.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
