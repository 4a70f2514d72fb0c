// Stand-in for Microsoft.AppCenter.Analytics: tracked events go to the debug log with their properties.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties)
        {
            Debug.WriteLine($"AppCenter event: {name} {string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"))}");
        }
    }
}
