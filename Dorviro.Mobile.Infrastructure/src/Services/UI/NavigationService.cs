/*
 * Moves the user between pages of a module, working on the NavigationPage that the module itself
 * is, on a tabbed main page, or on nested Syncfusion tab views. NavigateToAsync builds the target
 * page through the page builder service and places it according to the NavigationMode. It then
 * notifies the page's view model when that view model is an INavigableViewModel. Going back lets
 * the current page handle the back button first and passes control to the application loader when
 * nothing can be popped.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Core.Application.ViewModels;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Core.Application;
using System.Threading;
using Syncfusion.XForms.TabView;

namespace Dorviro.Mobile.Infrastructure.Services.UI
{
    using Application = Xamarin.Forms.Application;

    public class NavigationService : INavigationService
    {
        #region Fields

        private readonly IDiagnosticService _diagnosticService;
        private readonly IPageBuilderService _pageService;
        private readonly IModule _module;
        private readonly IApplicationLoader _applicationLoader;
        private Page _backFromModal;

        /// <summary>
        /// Types of the tab views selected in SelectView, most recent on top. A type appears at
        /// most once, because selecting a type already stacked unwinds the stack instead of pushing
        /// it again.
        /// </summary>
        Stack<Type> _navigationStack = new Stack<Type>();
        static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Null when the module is not a NavigationPage. NavigateToAsync may later replace it with
        /// the current tab of a tabbed main page.
        /// </summary>
        protected NavigationPage _navigationPage;

        #endregion

        #region Properties

        public bool CanGoBack
        {
            get
            {
                // With a navigation page, back is possible when more than one page is stacked, or
                // when the single stacked page is a CustomTabPage. Without a navigation page, it
                // depends only on the tab view types recorded by SelectView.
                return (_navigationPage != null && (_navigationPage.Navigation.NavigationStack.Count > 1 || (_navigationPage.Navigation.NavigationStack.Count > 0 && _navigationPage.CurrentPage is CustomTabPage)))
                    || (_navigationPage == null && _navigationStack.Count > 0);
            }
        }

        protected string CurrentPageTypeName
        {
            get
            {
                if (_navigationPage == null || _navigationPage.CurrentPage == null)
                    return null;

                return _navigationPage.CurrentPage.GetType().FullName;
            }
        }

        #endregion

        #region Construction

        public NavigationService(IApplicationLoader applicationLoader, IModule module, IPageBuilderService pageService, IDiagnosticService diagnosticService)
        {
            _pageService = pageService;
            _module = module;
            _applicationLoader = applicationLoader;

            _diagnosticService = diagnosticService;

            _navigationPage = _module as NavigationPage;
        }

        #endregion

        #region Methods

        public async Task GoBackModalAsync()
        {
            // Does nothing when no modal page is open or the module is not a navigation page.
            if (_navigationPage?.Navigation.ModalStack.Count > 0)
            {
                await _navigationPage.Navigation.PopModalAsync();
                GC.Collect();
            }

        }



        public Task GoBackAsync()
        {
            // The work is queued on the UI thread and the returned task is already complete, so a
            // caller awaiting this method resumes before anything is popped.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (CanGoBack)
                {

                    // SendBackButtonPressed returns true when the page handles back itself, and
                    // then nothing is popped.
                    if (!_navigationPage.CurrentPage.SendBackButtonPressed())
                    {
                        await _navigationPage.PopAsync();
                    }

                }
                else
                {
                    await _applicationLoader.GoBackAsync();
                }
            });

            GC.Collect();
            return Task.FromResult(0);

        }


      

        public async Task NavigateToAsync<TPage>(object args = null, NavigationMode mode = NavigationMode.New, bool animated = true) where TPage : VisualElement
        {
            await NavigateToAsync(typeof(TPage), args, mode, animated);
        }


        /// <summary>
        /// Searches the tab items in order for content of exactly the given type, descending into
        /// content that derives from SfTabView and stopping at the first match. A direct match is
        /// initialized, recorded in the navigation stack, selected and notified. A nested match is
        /// handled by the recursive call, and this level then only selects its own tab. Returns
        /// false when nothing matches.
        /// </summary>
        async Task<bool> SelectView(SfTabView tabView, Type type, Dictionary<Type, Type> viewModels, object args = null)
        {
            SfTabItem resItem = null;
            bool found = false;
            foreach (SfTabItem item in tabView.Items)
            {
                //Si subvistas ramificadas CuadroMandos y CuadroMandosSISO, evaluar estas
                if (item.Content != null && item.Content.GetType().IsSubclassOf(typeof(SfTabView)))
                {
                    //Si devuelve true, no es necesario evaluar más items
                    if (await SelectView((SfTabView)item.Content, type, viewModels, args))
                    {
                        found = true;
                        break;
                    }
                    else
                        continue;
                }
                else if (item.Content != null && item.Content.GetType() == type)
                {
                    await _pageService.InitializeView(item.Content, viewModels, args);

                    resItem = item;
                    found = true;

                    break;
                }
            }

            if (found)
            {
                if (!_navigationStack.Contains(type))
                    _navigationStack.Push(type);
                else
                {
                    // With A, B, C stacked and C on top, selecting A pops C and B so that A is on
                    // top again.
                    while (_navigationStack.Peek() != type)
                        _navigationStack.Pop();
                }

                tabView.SelectedIndex = ResolveIndexTabView(tabView, type);

                if (resItem != null && resItem.Content.BindingContext != null && resItem.Content.BindingContext is INavigableViewModel)
                    await (resItem.Content.BindingContext as INavigableViewModel).OnNavigatedAsync(args);
            }


            return found;
        }

        /// <summary>
        /// Maps a view type to one of five fixed tab positions. For the first tab, only the first
        /// item of its nested SfTabView is compared. The tab view needs at least five items or the
        /// indexer throws. A type found nowhere yields 0.
        /// </summary>
        int ResolveIndexTabView(SfTabView tabView, Type type)
        {
            var items = tabView.Items;

            Xamarin.Forms.View dashboard = (items[0].Content as SfTabView)?.Items[0].Content;
            Xamarin.Forms.View store = items[1].Content;
            Xamarin.Forms.View sampling = items[2].Content;
            Xamarin.Forms.View profile = items[3].Content;
            Xamarin.Forms.View settigs = items[4].Content;

            if (dashboard?.GetType() == type)
                return 0;
            else if (store?.GetType() == type)
                return 1;
            else if (sampling?.GetType() == type)
                return 2;
            else if (profile?.GetType() == type)
                return 3;
            else if (settigs?.GetType() == type)
                return 4;

            return 0;

        }


        public async Task NavigateToModuleAsync<TModule>(object args = null, NavigationMode mode = NavigationMode.New) where TModule : IModule
        {
            await _applicationLoader.NavigateToModuleAsync<TModule>(args, mode);
        }

        /// <summary>
        /// Exceptions are written to the diagnostic service instead of reaching the caller. This
        /// includes a missing navigation page and a page that cannot be built.
        /// </summary>
        public async Task NavigateToAsync(Type type, object args = null, NavigationMode mode = NavigationMode.New, bool animated = true)
        {
            Page page;

            try
            {
                if (_navigationPage == null)
                    throw new ArgumentException("'NavigationPage' cannot be null in NavigationService");

                // CarruselPageNavigation
                if ((Application.Current.MainPage != null) && Application.Current.MainPage.GetType().IsSubclassOf(typeof(TabbedPage)))
                {
                    // When the selected tab already has the requested type, no page is built. Its
                    // view model is initialized, the tab becomes the navigation page if it is one,
                    // and its view model is notified.
                    var tabbedPage = Application.Current.MainPage as TabbedPage;

                    page = tabbedPage.CurrentPage;

                    if (page.GetType() == type)
                    {
                        await _pageService.InitializeViewModel(page, args);

                        if (_navigationPage != page && page.GetType().IsSubclassOf(typeof(NavigationPage)))
                            _navigationPage = page as NavigationPage;

                        if (page != null && page.BindingContext is INavigableViewModel)
                            await (page.BindingContext as INavigableViewModel).OnNavigatedAsync(args);

                        return;
                    }

                }//END CarruselPageNavigation

                // Requesting the page already shown in New mode does nothing; the other modes
                // still build a fresh page.
                if (type.FullName == CurrentPageTypeName && mode == NavigationMode.New)
                {
                    return;
                }

                //## Build the corresponding page
                page = await _pageService.BuildAsync<Page>(type, args);

                // CarruselPageNavigation para entidad/tabs
                if (type.IsSubclassOf(typeof(TabbedPage)))
                {

                    // A TabbedPage type is not pushed. After a 200 ms wait it replaces the
                    // application's main page, and no OnNavigatedAsync call follows.
                    await Task.Delay(200);

                    Application.Current.MainPage = page;

                    return;

                }//END CarruselPageNavigation 

                if (page == null)
                    throw new Exception($"Unable to build page '{type.FullName}'"); 

                switch (mode)
                {
                    case NavigationMode.Modal:
                        {
                            // Modal navigation notifies here and returns, so the shared
                            // notification at the end is skipped.
                            await _navigationPage.Navigation.PushModalAsync(page);

                            if (page != null && page.BindingContext is INavigableViewModel)
                                await (page.BindingContext as INavigableViewModel).OnNavigatedAsync(args);
                        }
                        return;

                    case NavigationMode.Reset:
                        {
                            if (_navigationPage.Navigation.NavigationStack.Count >= 1 && _module != null)
                            {
                                // Inserting below the root and popping to root leaves the new page
                                // alone: stack A, B, C becomes P, A, B, C, then just P. An empty
                                // stack or a null module falls back to a plain push.
                                _navigationPage.Navigation.InsertPageBefore(page, _navigationPage.Navigation.NavigationStack[0]);
                                await _navigationPage.PopToRootAsync(animated);
                            }
                            else
                                await _navigationPage.PushAsync(page, animated);
                        }
                        break;

                    case NavigationMode.Swap:
                        {
                            if (_navigationPage.Navigation.NavigationStack.Count >= 1 && _module != null)
                            {
                                // Inserting below the top page and popping replaces the top: A, B,
                                // C becomes A, B, P, C, then A, B, P.
                                _navigationPage.Navigation.InsertPageBefore(page, _navigationPage.Navigation.NavigationStack[_navigationPage.Navigation.NavigationStack.Count - 1]);
                                await _navigationPage.PopAsync(animated);
                            }
                            else
                                await _navigationPage.PushAsync(page, animated);
                        }
                        break;

                    default:
                        await _navigationPage.PushAsync(page, animated);
                        break;
                }

                // Reached by the Reset, Swap and New paths after the push or pop has completed.
                if (page != null && page.BindingContext is INavigableViewModel)
                    await (page.BindingContext as INavigableViewModel).OnNavigatedAsync(args);

            }
            catch (Exception ex)
            {
                _diagnosticService.WriteException(ex);
            }
        }

        #endregion
    }
}
