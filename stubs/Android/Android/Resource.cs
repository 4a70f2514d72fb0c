// Stand-in for Android.Resource (Mono.Android): the framework resource ids 002 names.
namespace Android
{
    public static class Resource
    {
        public static class Color
        {
            public const int Transparent = 17170445;
        }
    }
}
