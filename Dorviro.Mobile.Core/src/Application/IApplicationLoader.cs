using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services.UI;

namespace Dorviro.Mobile.Core.Application
{
    /// <summary>
    /// Moves between modules, so TModule must implement IModule.
    /// </summary>
    public interface IApplicationLoader
    {
        Task NavigateToModuleAsync<TModule>(object args = null, NavigationMode mode = NavigationMode.New) where TModule : IModule;

        Task GoBackAsync();
    }
}
