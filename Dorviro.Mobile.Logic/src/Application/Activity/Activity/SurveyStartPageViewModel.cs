/*
 * Exposes a loading message for binding, starting from a fixed default and raising a change
 * notification on every set.
 */
using Dorviro.Mobile.Logic.Application.Shared.Templates;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity
{
    public class SurveyStartPageViewModel : ThemableViewModel
    {
        private string _loadingMessage = "Loading survey data";
        public string LoadingMessage
        {
            get
            {
                return _loadingMessage;
            }
            set
            {
                _loadingMessage = value;
                // The name string must match the property name exactly, or bindings to
                // LoadingMessage will not refresh.
                OnPropertyChanged("LoadingMessage");
            }
        }
    }
}
