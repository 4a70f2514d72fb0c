// Stand-in for Xamarin.Essentials' Launcher: there is no browser here, so an opened URI is only recorded in
// LastOpenedUri and counts as opened.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Uri LastOpenedUri { get; private set; }

        public static Task OpenAsync(Uri uri)
        {
            LastOpenedUri = uri;
            return Task.CompletedTask;
        }

        public static Task<bool> TryOpenAsync(string uri)
        {
            LastOpenedUri = new Uri(uri);
            return Task.FromResult(true);
        }
    }
}
