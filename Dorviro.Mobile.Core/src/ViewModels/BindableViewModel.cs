using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Dorviro.Mobile.Core.ViewModels
{
    /// <summary>
    /// Base for bindable objects: raises PropertyChanged and then runs, in registration order, the
    /// handlers registered for that property.
    /// </summary>
    public class BindableViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly Dictionary<string, List<Func<Task>>> _changeHandlers = new Dictionary<string, List<Func<Task>>>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Bindings hear of the change before any registered handler starts.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            List<Func<Task>> handlers;

            // A null name notifies bindings but runs no handlers.
            if (propertyName != null && _changeHandlers.TryGetValue(propertyName, out handlers))
            {
                // A copy, so handlers registered while these run do not disturb the loop.
                RunHandlers(handlers.ToArray());
            }
        }

        /// <summary>
        /// Handlers run each time the property changes, not at registration.
        /// </summary>
        public void RegisterChange(string propertyName, params Func<Task>[] handlers)
        {
            List<Func<Task>> registered;

            if (!_changeHandlers.TryGetValue(propertyName, out registered))
            {
                registered = new List<Func<Task>>();
                _changeHandlers[propertyName] = registered;
            }

            // Duplicates are kept; a handler added twice runs twice per change.
            registered.AddRange(handlers);
        }

        /// <summary>
        /// async void: OnPropertyChanged returns at the first await. Handlers run one after
        /// another, each awaited; a failing one is logged and the rest still run.
        /// </summary>
        private async void RunHandlers(Func<Task>[] handlers)
        {
            foreach (var handler in handlers)
            {
                try
                {
                    await handler();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After disposal, changes still notify bindings but run no handlers.
                _changeHandlers.Clear();
            }
        }
    }
}
