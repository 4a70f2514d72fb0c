// Stand-in for Microsoft.AppCenter's AppCenter class: the user id goes to the debug log.
using System.Diagnostics;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void SetUserId(string userId)
        {
            Debug.WriteLine($"AppCenter user: {userId}");
        }
    }
}
