using System.ComponentModel;

namespace Dorviro.Mobile.Core.Models
{
    /// <summary>
    /// Progress of a synchronisation, bound by the sync page.
    /// </summary>
    public class ProgressNotifier : INotifyPropertyChanged
    {
        /// <summary>
        /// Progress is not derived from CurrentStep and Divider here; the caller sets each one.
        /// </summary>
        private double _progress;
        private int _divider;
        private int _currentStep;

        public event PropertyChangedEventHandler PropertyChanged;

        public double Progress
        {
            get { return _progress; }
            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged.
                _progress = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
            }
        }

        public int Divider
        {
            get { return _divider; }
            set
            {
                _divider = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Divider)));
            }
        }

        public int CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentStep)));
            }
        }
    }
}
