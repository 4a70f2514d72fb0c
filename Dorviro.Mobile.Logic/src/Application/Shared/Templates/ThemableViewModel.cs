/*
 * A page view model base that exposes a ThemeService for binding, resolved from the dependency
 * service unless one has been set explicitly.
 */
using Dorviro.Mobile.Infrastructure.ViewModels;
using Dorviro.Mobile.Logic.Services;

namespace Dorviro.Mobile.Logic.Application.Shared.Templates
{
    public class ThemableViewModel : BasePageViewModel
    {
        private ThemeService _theme;
        public ThemeService Theme
        {
            // Nothing is cached on the fallback path, so each read resolves the service again
            // until a value is assigned through the setter.
            get => _theme ?? DependencyService?.Get<ThemeService>();
            set { _theme = value; OnPropertyChanged(nameof(Theme)); }
        }
    }
}
