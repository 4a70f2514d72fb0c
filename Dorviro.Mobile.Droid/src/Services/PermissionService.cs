/*
 * Asks the Android user for runtime permissions and returns the answer as a Task<bool>.
 * RequestPermissionsAsync maps each app-level Permission to manifest names and, on the main
 * thread, drops the ones already granted. It then either completes at once or stores its
 * TaskCompletionSource in a static map under a fresh request code and calls RequestPermissions.
 * The static OnRequestPermissionsResult must receive the activity's result for that code to
 * complete the task.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Dorviro.Mobile.Core.Services.Platform;
using Dorviro.Mobile.Droid.Views;
using Application = Android.App.Application;
using Xamarin.Forms;

namespace Dorviro.Mobile.Droid.Services
{
    public class PermissionService : IPermissionService
    {
        /// <summary>
        /// Cast from Forms.Context when the service is built, so that context must be a
        /// MainActivity or the cast fails.
        /// </summary>
        private readonly MainActivity _context;

        public PermissionService()
        {
            _context = (MainActivity)Xamarin.Forms.Forms.Context;
        }

        /// <summary>
        /// Static so the static result callback, which has no service instance, can find the
        /// pending task. Each entry is removed when its result arrives.
        /// </summary>
        private static ConcurrentDictionary<int, TaskCompletionSource<bool>> _delegates =
            new ConcurrentDictionary<int, TaskCompletionSource<bool>>();

        /// <summary>
        /// Incremented before each use, so the first request sends code 1235.
        /// </summary>
        private static int _requestCode = 1234;

        public Task<bool> RequestPermissionsAsync(Permission[] permissions)
        {
            // Below Android 6.0 permissions are granted at install time, so the task completes
            // with true and no prompt is shown.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return Task.FromResult(true);
            }

            var permsNames = new List<string>();

            foreach (var permission in permissions)
            {
                switch (permission)
                {
                    case Permission.NetworkState:
                        permsNames.AddRange(new[]
                        {
                            Manifest.Permission.AccessNetworkState,
                            Manifest.Permission.AccessWifiState
                        });
                        break;
                    case Permission.Camera:
                        permsNames.AddRange(new[] {Manifest.Permission.Camera});
                        break;
                    case Permission.Location:
                        permsNames.AddRange(new[]
                        {
                            Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation
                        });
                        break;
                    case Permission.Media:
                        permsNames.AddRange(new[] { Manifest.Permission.ReadExternalStorage });
                        permsNames.AddRange(new[] { Manifest.Permission.WriteExternalStorage });
                        break;
                }
            }

            TaskCompletionSource<bool> taskCompletiton = new TaskCompletionSource<bool>();

            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                // Loops over a copy so that granted names can be removed from permsNames during
                // the loop.
                foreach (var permissionName in permsNames.ToList())
                {
                    var status = _context.CheckSelfPermission(permissionName);
                    if (status == Android.Content.PM.Permission.Granted)
                    {
                        permsNames.Remove(permissionName);
                    }
                }

                IEnumerable<bool> result = null;

                if (permsNames.Count > 0)
                {
                    // Each request gets its own code, so a request made while an earlier one is
                    // pending keeps its own task.
                    var requestCode = Interlocked.Increment(ref _requestCode);
                    _delegates[requestCode] = taskCompletiton;
                    _context.RequestPermissions(permsNames.ToArray(), requestCode);
                }
                else
                {
                    // Reached when every mapped permission is already granted or nothing was
                    // mapped. With result still null, the task completes with true.
                    taskCompletiton.SetResult(result == null || result.All(r => r));
                }
            });

            return taskCompletiton.Task;
        }

        public static void OnRequestPermissionsResult(int requestCode, Android.Content.PM.Permission[] grantResults)
        {
            TaskCompletionSource<bool> taskCompletion;
            // An unknown or already-handled code is ignored, so a repeated callback cannot
            // complete a task twice.
            if (_delegates.TryRemove(requestCode, out taskCompletion))
            {
                // Completes with true only when the user granted every requested permission; an
                // interrupted request answers with no results.
                taskCompletion.SetResult(grantResults.Length > 0 && grantResults.All(r => r == Android.Content.PM.Permission.Granted));
            }
        }
    }
}
