/*
 * Keeps a stack of modules, each a page that becomes the application's main page, and switches
 * between them under one static async lock so that navigations run one at a time.
 * NavigateToModuleAsync runs the target type's navigation filters, then reuses or resolves the
 * module and initializes it once. It then shows the module and updates the stack according to the
 * navigation mode. GoBackAsync pops the top module, shows the one beneath it and then cleans up
 * the popped one. The top of the stack is always the module last shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Dorviro.Mobile.Infrastructure.Attributes;
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Filters;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.IoC;
using Dorviro.Mobile.Core.Services.UI;

using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.Application
{
    public class ApplicationLoader : IApplicationLoader
    {
        /// <summary>
        /// Static, so calls on every ApplicationLoader instance share one lock; GoBackAsync and
        /// NavigateToModuleAsync also exclude each other.
        /// </summary>
        static AsyncLock _lock = new AsyncLock();

        readonly IDependencyResolver _dependencyResolver;
        /// <summary>
        /// Top is the module currently shown; the modules below it are what GoBackAsync returns to.
        /// </summary>
        readonly Stack<IModule> _modules;

        public bool CanGoBack
        {
            get
            {
                // Needs at least two modules, so going back always leaves one module on the stack
                // to show.
                return _modules.Count > 1;
            }
        }

        public ApplicationLoader(IDependencyResolver dependencyResolver)
        {
            _modules = new Stack<IModule>();
            _dependencyResolver = dependencyResolver;
        }

        public async Task NavigateToModuleAsync<TModule>(object args, NavigationMode mode) where TModule : IModule
        {
            using (await _lock.LockAsync())
            {
                try
                {
                    var navigateTo = typeof(TModule);
                    // Filters come from the attributes on TModule and run in ascending Order, so a
                    // filter with order 10 runs before one left at the default 100.
                    var filters = typeof(TModule).GetTypeInfo().GetCustomAttributes<NavigationFilterAttribute>().OrderBy(o => o.Order).ToList();

                    foreach (var filter in filters)
                    {
                        // Each filter is resolved by its type from the resolver and returns the
                        // module type to go to.
                        var filterResult = await ((INavigationFilter)_dependencyResolver.Get(filter.FilterType)).NavigateTo<TModule>();
                     
                        // A null result cancels the navigation: the page and the stack stay
                        // unchanged.
                        if (filterResult == null)
                        {
                            return;
                        }

                        // A different type redirects the navigation and stops the loop, so later
                        // filters and the redirect target's own filters are not run; returning the
                        // same type passes control to the next filter.
                        if (filterResult.FullName != navigateTo.FullName)
                        {
                            navigateTo = filterResult;
                            break;
                        }
                    }
                                                         
                    // FirstOrDefault on a Stack yields the top, so an instance of the same type
                    // already on top is reused instead of being resolved again.
                    var module = _modules.FirstOrDefault();
                    var newModule = module != null && module.GetType().FullName == navigateTo.FullName ?
                        module :
                        (IModule)_dependencyResolver.Get(navigateTo);
                    
                    // The flag makes InitializeModule run only once per module instance, including
                    // reused ones.
                    if (!newModule.Initialized)
                    {
                        newModule.InitializeModule();
                        newModule.Initialized = true;
                    }
                    
                    Page page;

                    // The module becomes MainPage, so it must be a Page; this check runs after
                    // initialization.
                    if ((page = newModule as Page) == null)
                    {
                        throw new ArgumentException("Unknown error. Module should inherit from NavigationPage.");
                    }

                    // Page switch and stack update run on the main thread; the stack is changed
                    // only inside this callback, which is awaited so it runs under the lock.
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        Xamarin.Forms.Application.Current.MainPage = page;

                        if (newModule.Initialized)
                        {
                            newModule.OnNavigateToModule(page, args);
                        }
                                
                        // New replaces only the top module and Clean empties the whole stack; any
                        // other mode keeps the stack, so the new module goes on top and
                        // GoBackAsync can return. If the top module was reused, New pops and
                        // cleans it up before pushing it back.
                        switch (mode)
                        {
                            case NavigationMode.New:
                                
                                if (_modules.Count > 0)
                                {
                                    await _modules.Pop().CleanupAsync();
                                }
                                
                                break;

                            case NavigationMode.Clean:
                                
                                if (_modules.Count > 0)
                                {
                                    while (_modules.Count > 0)
                                    {
                                        await _modules.Pop().CleanupAsync();
                                    }
                                }
                                
                                break;
                        }

                        _modules.Push(newModule);
                    });
                }
                catch (Exception ex)
                {
                    // The diagnostic service is optional here; the exception is logged and thrown
                    // again, and the using block still releases the lock.
                    _dependencyResolver.Get<IDiagnosticService>()?.WriteException(ex);

                    Debugger.Break();

                    throw ex;
                }
            }
        }

        public async Task GoBackAsync()
        {
            using (await _lock.LockAsync())
            {
                // With fewer than two modules nothing happens.
                if (CanGoBack)
                {
                    var module = _modules.Pop();
                    // After the pop, Peek returns the module that becomes current.
                    var previousModule = _modules.Peek();
                    
                    if (previousModule == null)
                    {
                        throw new ArgumentException("Unknown error. Module should inherit from NavigationPage.");
                    }

                    // The switch happens on the calling thread and is not passed to the main
                    // thread, and the module is shown again with null args.
                    Xamarin.Forms.Application.Current.MainPage = previousModule as Page;

                    if (previousModule.Initialized)
                    {
                        previousModule.OnNavigateToModule(previousModule as Page, null);
                    }
                    
                    // The module is cleaned up only after it stops being the main page.
                    await module.CleanupAsync();
                }
            }
        }
    }
}
