// Stand-in for Android.OS.Bundle (Mono.Android): the saved state an activity is created with.
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}
