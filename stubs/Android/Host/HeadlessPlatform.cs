// Host part of this stand-in device (no vendor type): the headless Xamarin.Forms platform. Forms.Init gives Forms
// its platform services and registers the exported renderers; LoadApplication shows the application, creates the
// registered renderer of each element that enters the visual tree, tells pages when they appear and disappear,
// and keeps the alerts the pages raise until the host answers them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace Dorviro.Host
{
    public static class HeadlessPlatform
    {
        private static readonly object s_subscriber = new object();
        private static readonly List<object> s_alerts = new List<object>();
        private static readonly Dictionary<VisualElement, IVisualElementRenderer> s_renderers =
            new Dictionary<VisualElement, IVisualElementRenderer>();
        private static readonly HashSet<Page> s_containers = new HashSet<Page>();
        private static List<Page> s_visiblePages = new List<Page>();
        private static Application s_application;
        private static bool s_initialized;

        /// <summary>
        /// The oldest alert (AlertArguments) not yet answered, or null.
        /// </summary>
        public static object PendingAlert
        {
            get
            {
                lock (s_alerts)
                {
                    return s_alerts.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Creates the activity on a new main thread, as Android does when the app is launched; an app started before
        /// ends, with the work it had posted.
        /// </summary>
        public static void Start(Activity activity)
        {
            Stop();
            PlatformServices.Looper = new MainLooper();
            PlatformServices.Looper.Send(() => activity.PerformCreate(null));
        }

        /// <summary>
        /// Ends the running app's main thread.
        /// </summary>
        public static void Stop()
        {
            PlatformServices.Looper?.Quit();
            PlatformServices.Looper = null;
        }

        public static void AnswerAlert(bool accept)
        {
            ((AlertArguments)TakeAlert()).SetResult(accept);
        }

        /// <summary>
        /// A popup is shown outside the application's pages; the popup service hands it over here when it opens
        /// (so its renderers are made and its alerts shown) and when it closes.
        /// </summary>
        public static void AttachPopup(Page popup)
        {
            Attach(popup);
        }

        public static void DetachPopup(Page popup)
        {
            Detach(popup);
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            lock (s_renderers)
            {
                return s_renderers.TryGetValue(element, out var renderer) ? renderer : null;
            }
        }

        internal static void Init()
        {
            // Forms started off the running app's main thread is a new start without the host.
            if (PlatformServices.Looper?.IsCurrent == false)
            {
                Stop();
            }

            if (s_initialized)
            {
                return;
            }

            s_initialized = true;
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Tablet);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

            MessagingCenter.Subscribe<Page, AlertArguments>(s_subscriber, "Xamarin.SendAlert", (page, args) => AddAlert(args));
        }

        internal static void LoadApplication(Application application)
        {
            s_application = application;
            application.DescendantAdded += (sender, e) => Attach(e.Element);
            application.DescendantRemoved += (sender, e) => Detach(e.Element);
            application.ModalPushed += (sender, e) => Attach(e.Modal);
            application.ModalPopped += (sender, e) => Detach(e.Modal);
            // Forms does not report a new main page as a descendant.
            application.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                {
                    Detach(application.MainPage);
                }
            };
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                {
                    Attach(application.MainPage);
                }
            };

            // As on Android, the application starts before its first page is shown.
            application.SendStart();
            if (application.MainPage != null)
            {
                Attach(application.MainPage);
            }
        }

        private static void AddAlert(object args)
        {
            lock (s_alerts)
            {
                s_alerts.Add(args);
            }
        }

        private static object TakeAlert()
        {
            lock (s_alerts)
            {
                var args = s_alerts[0];
                s_alerts.RemoveAt(0);
                return args;
            }
        }

        private static void Attach(Element element)
        {
            foreach (var added in new[] { element }.Concat(element.Descendants()))
            {
                bool isNewContainer;
                lock (s_containers)
                {
                    isNewContainer = added is IPageContainer<Page> && s_containers.Add((Page)added);
                }

                if (isNewContainer)
                {
                    added.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == nameof(IPageContainer<Page>.CurrentPage))
                        {
                            UpdateVisiblePages();
                        }
                    };
                }

                if (added is VisualElement visualElement)
                {
                    visualElement.IsPlatformEnabled = true;
                    CreateRenderer(visualElement);
                }
            }

            UpdateVisiblePages();
        }

        private static void Detach(Element element)
        {
            foreach (var removed in new[] { element }.Concat(element.Descendants()).OfType<VisualElement>())
            {
                IVisualElementRenderer renderer;
                lock (s_renderers)
                {
                    if (!s_renderers.Remove(removed, out renderer))
                    {
                        continue;
                    }
                }

                renderer.Dispose();
            }

            UpdateVisiblePages();
        }

        /// <summary>
        /// The renderer is made with the activity when it takes a Context, else with no arguments; an element whose
        /// type has no registered renderer gets none.
        /// </summary>
        private static void CreateRenderer(VisualElement element)
        {
            var rendererType = Registrar.Registered.GetHandlerTypeForObject(element);
            if (rendererType == null || !typeof(IVisualElementRenderer).IsAssignableFrom(rendererType))
            {
                return;
            }

            lock (s_renderers)
            {
                if (s_renderers.ContainsKey(element))
                {
                    return;
                }

                var withContext = rendererType.GetConstructor(new[] { typeof(Context) });
                var renderer = (IVisualElementRenderer)(withContext != null
                    ? withContext.Invoke(new object[] { Forms.Context })
                    : Activator.CreateInstance(rendererType));
                s_renderers.Add(element, renderer);
                renderer.SetElement(element);
            }
        }

        /// <summary>
        /// The visible pages are the top modal page (or the main page) and the current page of each container
        /// below it; pages that left that chain disappear, the ones in it appear (Forms ignores repeats).
        /// </summary>
        private static void UpdateVisiblePages()
        {
            var modalStack = s_application.NavigationProxy.ModalStack;
            var page = modalStack.Count > 0 ? modalStack[modalStack.Count - 1] : s_application.MainPage;
            var visiblePages = new List<Page>();
            while (page != null)
            {
                visiblePages.Add(page);
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }

            List<Page> hiddenPages;
            lock (s_containers)
            {
                hiddenPages = s_visiblePages.Except(visiblePages).ToList();
                s_visiblePages = visiblePages;
            }

            foreach (var hiddenPage in hiddenPages)
            {
                hiddenPage.SendDisappearing();
            }

            foreach (var visiblePage in visiblePages)
            {
                visiblePage.SendAppearing();
            }
        }
    }
}
