// Stand-in for Xamarin.Essentials' Connectivity: the network state is $DORVIRO_NETWORK ("None" is offline),
// Internet when unset, read at each call.
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess =>
            Enum.TryParse(Environment.GetEnvironmentVariable("DORVIRO_NETWORK"), true, out NetworkAccess access)
                ? access
                : NetworkAccess.Internet;
    }
}
