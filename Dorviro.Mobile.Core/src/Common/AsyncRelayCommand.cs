using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Dorviro.Mobile.Core.Common
{
    /// <summary>
    /// A command over an async method. CanExecute is asked again whenever one of the observed
    /// objects raises PropertyChanged, or on RaiseCanExecuteChanged.
    /// </summary>
    public class AsyncRelayCommand : ICommand
    {
        private readonly Func<object, Task> _execute;
        private readonly Func<object, bool> _canExecute;

        public event EventHandler CanExecuteChanged;

        public AsyncRelayCommand(Func<Task> execute)
            : this(o => execute(), (Func<object, bool>)null)
        {
        }

        public AsyncRelayCommand(Func<object, Task> execute)
            : this(execute, (Func<object, bool>)null)
        {
        }

        public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute, params INotifyPropertyChanged[] observed)
            : this(o => execute(), canExecute == null ? (Func<object, bool>)null : o => canExecute(), observed)
        {
        }

        public AsyncRelayCommand(Func<object, Task> execute, Func<object, bool> canExecute, params INotifyPropertyChanged[] observed)
        {
            _execute = execute;
            _canExecute = canExecute;

            // A null observed array is allowed, and null entries are skipped.
            foreach (var item in observed ?? new INotifyPropertyChanged[0])
            {
                if (item != null)
                {
                    // The handler is never removed, so each observed object keeps this command
                    // reachable while it lives.
                    item.PropertyChanged += (s, e) => RaiseCanExecuteChanged();
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// async void: Execute returns at the first await, and any exception, thrown at once or
        /// later, is only written to debug output.
        /// </summary>
        public async void Execute(object parameter)
        {
            try
            {
                await _execute(parameter);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
