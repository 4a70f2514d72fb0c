/*
 * Holds the display values for one activity row in the survey data list, all as ready-made
 * strings. Each setter stores the new value and then raises a change notice for that property, so
 * any bound view refreshes after every assignment.
 */
using Dorviro.Mobile.Core.ViewModels;

namespace Dorviro.Mobile.Logic.Application.Main.Main.SurveyData.Model
{
    /// <summary>
    /// The properties do not check their values; null or empty strings are stored and announced
    /// like any other value.
    /// </summary>
    public class SurveyDataActivityModel : BindableViewModel
    {
        private string _activityLocationInformation;
        public string ActivityLocationInformation
        {
            get { return _activityLocationInformation; }
            set
            {
                _activityLocationInformation = value;
                OnPropertyChanged(nameof(ActivityLocationInformation));
            }
        }
        private string _startTime;
        public string StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                OnPropertyChanged(nameof(StartTime));
            }
        }

        private string _total;
        public string Total
        {
            get { return _total; }
            set
            {
                _total = value;
                OnPropertyChanged(nameof(Total));
            }
        }
    }
}
