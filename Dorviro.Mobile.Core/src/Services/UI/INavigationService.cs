using System;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Application;
using Xamarin.Forms;

namespace Dorviro.Mobile.Core.Services.UI
{
    public interface INavigationService
    {
        bool CanGoBack { get; }

        Task GoBackAsync();

        Task GoBackModalAsync();

        /// <summary>
        /// VisualElement allows views as well as pages as the target.
        /// </summary>
        Task NavigateToAsync<TPage>(object args = null, NavigationMode mode = NavigationMode.New, bool animated = true) where TPage : VisualElement;

        /// <summary>
        /// Non-generic form for a page type chosen at run time.
        /// </summary>
        Task NavigateToAsync(Type type, object args = null, NavigationMode mode = NavigationMode.New, bool animated = true);

        Task NavigateToModuleAsync<TModule>(object args = null, NavigationMode mode = NavigationMode.New) where TModule : IModule;
    }
}
