// Host part of this stand-in device (no vendor type): the main thread of the running app, as Android's main looper.
// Work posted to it runs there one item at a time, in order, and awaits begun there come back to it.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Dorviro.Host
{
    internal sealed class MainLooper : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public MainLooper()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            Post(() => callback(state));
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            Send(() => callback(state));
        }

        /// <summary>
        /// Work posted after the looper quit is dropped, as it is when an Android app has ended.
        /// </summary>
        public void Post(Action action)
        {
            try
            {
                _queue.Add(action);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Runs the action on the main thread after the work already posted, and waits for it.
        /// </summary>
        public void Send(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }

            Exception failure = null;
            var done = new ManualResetEventSlim();
            _queue.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        public void Quit()
        {
            _queue.CompleteAdding();
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
            }
        }
    }
}
