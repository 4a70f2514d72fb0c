using System.Threading.Tasks;

namespace Dorviro.Mobile.Core.Application.ViewModels
{
    public interface INavigableViewModel
    {
        /// <summary>
        /// parameter is the navigation argument, which defaults to null.
        /// </summary>
        Task OnNavigatedAsync(object parameter);
    }
}
