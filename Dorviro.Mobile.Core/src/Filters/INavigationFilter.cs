using System;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Application;

namespace Dorviro.Mobile.Core.Filters
{
    /// <summary>
    /// Returns the module type to show: TModule itself, another module to redirect, or null to cancel.
    /// </summary>
    public interface INavigationFilter
    {
        Task<Type> NavigateTo<TModule>() where TModule : IModule;
    }
}
