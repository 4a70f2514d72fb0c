// Stand-in for Android.Content.Intent (Mono.Android): a view intent on a URI, resolved to the installed app that
// opens it.
namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }

        public Net.Uri Data { get; }

        /// <summary>
        /// The installed app's activity that handles this intent, or null when no app does.
        /// </summary>
        public ComponentName ResolveActivity(PM.PackageManager pm)
        {
            var package = pm.FindPackage(this);
            return package == null ? null : new ComponentName(package);
        }

        public override string ToString()
        {
            return $"Intent {{ act={Action} dat={Data} }}";
        }
    }
}
