// Stand-in for Android.Content.Context (Mono.Android): what renderers and native views are created with.
namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
    }
}
