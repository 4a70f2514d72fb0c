/*
 * Base class for modules: a navigation page that holds, for one module, the set of page types and
 * the map from page types to view-model types. The constructor builds a PageBuilderService over
 * these collections and a NavigationService bound to this module and the loader, wires the two
 * together, and then calls RegisterPages so that subclasses can fill the registry.
 * ApplicationLoader calls InitializeModule once, OnNavigateToModule each time the module is shown,
 * and CleanupAsync when it is removed from the stack.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Core.Application.ViewModels;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.IoC;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Infrastructure.Services.UI;

using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Dorviro.Mobile.Infrastructure.Application
{
    public abstract class BaseModule : CustomNavigationPage, IModule
    {
        readonly INavigationService _navigationService;
        readonly IPageBuilderService _pageBuilderService;
        readonly HashSet<Type> _pages;
        /// <summary>
        /// Both collections are handed to PageBuilderService as instances, so pages registered
        /// later are visible to it.
        /// </summary>
        readonly Dictionary<Type, Type> _viewModels;

        public bool Initialized { get; set; }

        protected IPageBuilderService PageBuilderService
        {
            get
            {
                return _pageBuilderService;
            }
        }

        public INavigationService NavigationService
        {
            get
            {
                return _navigationService;
            }
        }

        public BaseModule(IApplicationLoader applicationLoader, IDependencyResolver dependencyResolver)
        {
            _pages = new HashSet<Type>();
            _viewModels = new Dictionary<Type, Type>();
            
            var pageBuilderService = new PageBuilderService(dependencyResolver, _pages, _viewModels);
            var diagnosticService = dependencyResolver.Get<IDiagnosticService>();

            _navigationService = new NavigationService(applicationLoader, this, pageBuilderService, diagnosticService);
            // The builder and the navigation service each need the other, so this link is set
            // after both exist.
            pageBuilderService.NavigationService = _navigationService;
            pageBuilderService.DiagnosticService = diagnosticService;
            _pageBuilderService = pageBuilderService;

            On<iOS>().SetUseSafeArea(true);

            // Runs from the base constructor, before any derived constructor body, so overrides
            // cannot rely on fields set there.
            RegisterPages();
        }

        /// <summary>
        /// Falls back to the global DependencyResolver.Current for both the loader and the
        /// resolver.
        /// </summary>
        public BaseModule() : this(DependencyResolver.Current.Get<IApplicationLoader>(), DependencyResolver.Current)
        {
        }

        protected void Register<TPage>() where TPage : Xamarin.Forms.Page
        {
            _pages.Add(typeof(TPage));
        }

        protected void Register<TPage, TViewModel>() where TPage : Xamarin.Forms.Page where TViewModel : IViewModel
        {
            // Dictionary.Add throws if the same page type is registered with a view model twice.
            _viewModels.Add(typeof(TPage), typeof(TViewModel));

            if (!_pages.Contains(typeof(TPage)))
            {
                _pages.Add(typeof(TPage));
            }
        }
        
        public abstract void RegisterPages();

        public abstract void InitializeModule();

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public virtual void OnNavigateToModule(Xamarin.Forms.Page page, object args)
        {
            // Hides the navigation bar on the page the loader passes, which is the module itself.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(page, false);
        }

        public virtual async Task CleanupAsync()
        {
            // Resets the module's own stack to its root page without animation before GC.Collect
            // runs.
            await Navigation.PopToRootAsync(false);
            GC.Collect();
        }
    }
}
