/*
 * Creates pages and binds them to view models, using a map from page or view type to view-model
 * type and a dependency resolver. BuildAsync invokes the page's parameterless constructor.
 * InitializeViewModel then resolves the mapped view model through GetBindingContext, and the
 * private initializer injects services and translations before calling the view model's
 * InitializeAsync. NavigationService and DiagnosticService are assigned from outside and must be
 * set before building, since they are handed to view models and receive every error.
 */
using Dorviro.Mobile.Core.Application.ViewModels;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.IoC;
using Dorviro.Mobile.Core.Services.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.Services.UI
{
    public class PageBuilderService : IPageBuilderService
    {
        #region Properties
        public INavigationService NavigationService { get; set; }
        public Core.Services.Common.IDiagnosticService DiagnosticService { get; set; }
        #endregion

        #region Fields
        private readonly ISet<Type> _pages;
        /// <summary>
        /// Keyed by page type; the value is the view-model type resolved for it.
        /// </summary>
        private readonly IDictionary<Type, Type> _viewModels;
        private readonly IDependencyResolver _dependencyResolver;
        #endregion

        #region Constructors
        public PageBuilderService(IDependencyResolver dependencyResolver,
            IDictionary<Type, Type> viewModels)
        {
            _viewModels = viewModels;
            _dependencyResolver = dependencyResolver;
        }
        public PageBuilderService(IDependencyResolver dependencyResolver,
            ISet<Type> pages,
            IDictionary<Type, Type> viewModels)
        {
            _pages = pages;
            _viewModels = viewModels;
            _dependencyResolver = dependencyResolver;
        }
        #endregion

        #region Methods
        public async Task<TPage> BuildAsync<TPage>(Type pageType, object args) where TPage : Page
        {
            try
            {
                // Picks the first non-static constructor without parameters, public or not, since
                // DeclaredConstructors includes non-public ones.
                var parameterlessCtor = pageType.GetTypeInfo().DeclaredConstructors.FirstOrDefault(c => !c.IsStatic && !c.GetParameters().Any());

                if (parameterlessCtor == null)
                    throw new InvalidOperationException("No suitable constructor found for page '" + pageType.FullName + "'");

                // If the created page is not a TPage, the cast gives null, and the later
                // BindingContext access throws into the catch below.
                var page = parameterlessCtor.Invoke(null) as TPage;

                if (_viewModels.ContainsKey(pageType))
                {
                    await InitializeViewModel(page, args);
                }
                else
                {
                    throw new InvalidOperationException("No suitable view model found for page '" + pageType.ToString() + "'");
                }

                return page;
            }
            catch(Exception e)
            {
                DiagnosticService.WriteException(e);
                // Failures are logged and reach the caller only as a null page.
                return default(TPage);
            }
        }
        public async Task InitializeViewModel(Page page, object args = null)
        {
            try
            {
                var model = page.BindingContext;
                // An existing BindingContext is kept as is and gets no initialization.
                if (page.BindingContext == null)
                {
                    model = GetBindingContext(page.GetType());
                    if (model != null)
                    {
                        // Calls the private overload, which injects services and awaits the view
                        // model's own InitializeAsync before it is bound to the page.
                        await InitializeViewModel(model.GetType(), model as IViewModel);

                        if (model != null)
                            page.BindingContext = model;
                    }
                }
            }
            catch (Exception e)
            {
                DiagnosticService.WriteException(e);
                throw;
            }
        }
        public IViewModel GetBindingContext(Type pageType)
        {
            Type viewModelType;
            if (_viewModels.TryGetValue(pageType, out viewModelType))
            {
                var viewModel = _dependencyResolver.Get(viewModelType);
                // A null result from the resolver also fails this check and throws.
                if (!(viewModel is IViewModel))
                {
                    throw new InvalidOperationException("Critical error: '" + viewModelType.Name + "' must implement IViewModel");
                }

                return viewModel as IViewModel;
            }
            else
            {
                // A missing mapping is only logged; the null return makes InitializeViewModel
                // leave the page unbound.
                DiagnosticService.WriteLog("Critical error: no suitable view model found for page '" + pageType.ToString() + "'");
                return null;
            }
        }

        private async Task InitializeViewModel(Type viewModelType, IViewModel viewModel)
        {
            //I won't set BindingContext here, because I could be used with a View because
            //I don't want any conflicts with the property because
            //I can select at design time what it must be initialized: the View's BindingContext or the current viewModel
            if (viewModel == null)
                return;

            // Services are assigned before translation and InitializeAsync, so overrides of
            // InitializeAsync can already use them.
            viewModel.NavigationService = NavigationService;
            viewModel.DiagnosticService = DiagnosticService;
            viewModel.DependencyService = _dependencyResolver;
            viewModel.T = _dependencyResolver.Get<ITranslationService>();
            // The screen key comes from the view-model type's attribute; without one, the
            // translation service is initialized with an empty key.
            var screenKeyAttribute = viewModelType.GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>();
            if (screenKeyAttribute != null)
            {
                await viewModel.T.Initialize(screenKeyAttribute.ScreenKey);
            }
            else
            {
                await viewModel.T.Initialize("");
            }

            await viewModel.InitializeAsync();
        }

        /// <summary>
        /// Looks only at the map given to the constructor, not at any map passed to InitializeView.
        /// </summary>
        public bool HasViewModel(Type type)
        {
            return _viewModels.ContainsKey(type);
        }

        public async Task InitializeView(View view, Dictionary<Type, Type> viewModels, object args = null)
        {
            try
            {
                Type viewModelType;
                if (viewModels.TryGetValue(view.GetType(), out viewModelType))
                {
                    // GetType compares exact types, so a BindingContext of a derived or other type
                    // is replaced with a newly resolved instance.
                    if (view.BindingContext == null || view.BindingContext.GetType() != viewModelType)
                    {
                        var model = _dependencyResolver.Get(viewModelType);
                        if (model != null)
                        {
                            await InitializeViewModel(viewModelType, model as IViewModel);
                            // Set even when the model does not implement IViewModel, in which case
                            // the private initializer returned without injecting anything.
                            if (model != null)
                                view.BindingContext = model;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DiagnosticService.WriteException(e);
                throw;
            }
        }
        #endregion
    }
}
