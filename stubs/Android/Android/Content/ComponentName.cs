// Stand-in for Android.Content.ComponentName (Mono.Android): the app an intent resolves to, by its package.
namespace Android.Content
{
    public sealed class ComponentName : Java.Lang.Object
    {
        internal ComponentName(string packageName)
        {
            PackageName = packageName;
        }

        public string PackageName { get; }
    }
}
