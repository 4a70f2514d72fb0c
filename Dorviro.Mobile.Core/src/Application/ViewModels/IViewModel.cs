using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.IoC;
using Dorviro.Mobile.Core.Services.UI;

namespace Dorviro.Mobile.Core.Application.ViewModels
{
    /// <summary>
    /// A page view model; the page builder fills in the services before InitializeAsync and the
    /// navigation service calls OnNavigatedAsync after the page is shown.
    /// </summary>
    public interface IViewModel : INavigableViewModel
    {
        INavigationService NavigationService { get; set; }

        IDiagnosticService DiagnosticService { get; set; }

        IDependencyResolver DependencyService { get; set; }

        ITranslationService T { get; set; }

        Task InitializeAsync();
    }
}
