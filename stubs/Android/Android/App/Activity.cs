// Stand-in for Android.App.Activity (Mono.Android): the permission calls 002 makes. This stand-in device grants
// every requested permission, remembers it, and answers through OnRequestPermissionsResult a moment later, as if
// the user had tapped Allow.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Activity : Content.Context
    {
        // The answer comes after the caller has returned, as the system dialog's would.
        private const int PermissionDialogDelay = 200;

        private readonly HashSet<string> _grantedPermissions = new HashSet<string>();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        public Permission CheckSelfPermission(string permission)
        {
            lock (_grantedPermissions)
            {
                return _grantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
            }
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            lock (_grantedPermissions)
            {
                _grantedPermissions.UnionWith(permissions);
            }

            var grantResults = permissions.Select(p => Permission.Granted).ToArray();
            Task.Delay(PermissionDialogDelay)
                .ContinueWith(t => OnRequestPermissionsResult(requestCode, permissions, grantResults));
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
