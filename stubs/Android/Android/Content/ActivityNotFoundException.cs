// Stand-in for Android.Content.ActivityNotFoundException (Mono.Android): no installed app handles the intent.
using System;

namespace Android.Content
{
    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}
