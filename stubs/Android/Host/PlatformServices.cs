// Host part of this stand-in device (no vendor type): the Xamarin.Forms platform services Forms.Init installs.
// While an app runs (HeadlessPlatform.Start), work for the main thread, timer callbacks and animation ticks run on
// its main looper; without one, work posted during a user's command runs after it and other posted work at once.
// Downloads go through HttpClient and the Forms download cache lives in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dorviro.Host
{
    internal sealed class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient s_httpClient = new HttpClient();
        // A timer nothing refers to may be collected before it fires, so running timers are kept here.
        private static readonly HashSet<Timer> s_timers = new HashSet<Timer>();
        // The work posted to the main thread during a user's command, on the thread carrying out the command.
        [ThreadStatic]
        private static Queue<Action> t_posted;

        /// <summary>
        /// The main thread of the running app; null when Forms runs without one (tests of single parts).
        /// </summary>
        internal static MainLooper Looper;

        public bool IsInvokeRequired => Looper != null && !Looper.IsCurrent;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// As Android's main looper does, work posted during a user's command runs once the command is done; posted
        /// at any other time it runs at once.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action)
        {
            var looper = Looper;
            if (looper != null)
            {
                looper.Post(action);
            }
            else if (t_posted != null)
            {
                t_posted.Enqueue(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Carries out a user's command as one turn of the main thread, then the work it posted.
        /// </summary>
        internal static void RunTurn(Action command)
        {
            var looper = Looper;
            if (looper != null)
            {
                looper.Send(command);
                looper.Send(() => { });
                return;
            }

            t_posted = new Queue<Action>();
            try
            {
                command();
                while (t_posted.Count > 0)
                {
                    t_posted.Dequeue()();
                }
            }
            finally
            {
                t_posted = null;
            }
        }

        public Ticker CreateTicker()
        {
            return new TimerTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        /// <summary>
        /// The sizes, in scaled pixels, that Forms gives named font sizes on Android.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 18;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await s_httpClient.GetAsync(uri, cancellationToken);

            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new FolderStore(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dorviro.Host", "store"));
        }

        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine($"[open {uri}]");
        }

        /// <summary>
        /// The callback runs once per interval, never overlapping itself, until it returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(state =>
            {
                if (OnMainThread(callback))
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lock (s_timers)
                    {
                        s_timers.Remove(timer);
                    }

                    timer.Dispose();
                }
            });

            lock (s_timers)
            {
                s_timers.Add(timer);
            }

            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs the callback on the main looper when the app runs; false once the app has ended.
        /// </summary>
        private static bool OnMainThread(Func<bool> callback)
        {
            var looper = Looper;
            if (looper == null)
            {
                return callback();
            }

            var result = false;
            try
            {
                looper.Send(() => result = callback());
            }
            catch (InvalidOperationException) when (looper != Looper)
            {
            }

            return result;
        }

        public void QuitApplication()
        {
            Environment.Exit(0);
        }

        /// <summary>
        /// Nothing is drawn on this device, so a view without a renderer takes no room.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(Size.Zero);
        }

        /// <summary>
        /// Signals the running animations about sixty times a second while any is running.
        /// </summary>
        private sealed class TimerTicker : Ticker
        {
            private Timer _timer;

            protected override void EnableTimer()
            {
                lock (this)
                {
                    _timer = new Timer(Tick, null, 16, Timeout.Infinite);
                }
            }

            protected override void DisableTimer()
            {
                lock (this)
                {
                    _timer?.Dispose();
                    _timer = null;
                }
            }

            private void Tick(object state)
            {
                OnMainThread(() =>
                {
                    SendSignals(-1);
                    return true;
                });

                lock (this)
                {
                    _timer?.Change(16, Timeout.Infinite);
                }
            }
        }

        private sealed class FolderStore : IIsolatedStorageFile
        {
            private readonly string _root;

            public FolderStore(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
            }

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Path.Combine(_root, path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path)
            {
                return Task.FromResult(Directory.Exists(Path.Combine(_root, path)));
            }

            public Task<bool> GetFileExistsAsync(string path)
            {
                return Task.FromResult(File.Exists(Path.Combine(_root, path)));
            }

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
            {
                return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(_root, path))));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
            {
                return Task.FromResult<Stream>(File.Open(Path.Combine(_root, path), mode, access));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                return Task.FromResult<Stream>(File.Open(Path.Combine(_root, path), mode, access, share));
            }
        }
    }

    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }
}
