/*
 * Builds a tabbed activity screen whose optional tabs are removed according to flags on an
 * ActivityViewModel. Once a view model is set, the questionnaire, content and stock tabs (p2, p3,
 * p4) are dropped when their flags are false, while p1 and p5 always stay. If nothing set a view
 * model before the page first appears, OnAppearing creates a default one. Every tab change, plus
 * one forced call on first appearance, passes the selected page to the view model's TapCommand.
 */
using System.Diagnostics;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Multimedia;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Questionnarie;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Stock;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Information;
using Dorviro.Mobile.Logic.Application.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityTabbedPage : TabbedPage
    {
        public bool Initialized
        {
            get; set;
        }
        public ActivityTabbedPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            // Each child page is given a null binding context right after InitializeComponent,
            // before any view model is attached to this page.
            p1.BindingContext = null;
            p2.BindingContext = null;
            p3.BindingContext = null;
            p4.BindingContext = null;
            p5.BindingContext = null;

            try
            {
                // The bar colour comes from the app's resources and is applied only on Android. If
                // the lookup or hex parse throws, the fixed grey fallback is set on every
                // platform.
                var color = Helpers.Resources.GetResourceValue(Constants.BackgroundColor);
                if (Device.RuntimePlatform == Device.Android)
                {
                    BarBackgroundColor = Color.FromHex(color.ToString());
                }
            }
            catch
            {
                Debugger.Break();
                BarBackgroundColor = Color.FromHex("#EFF0F2");
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetTabs();
        }

        /// <summary>
        /// Tabs are only removed, never re-added, so a later view model whose flags are true cannot
        /// bring a dropped tab back. A null flag value counts as false.
        /// </summary>
        private void SetTabs()
        {
            if (BindingContext is ActivityViewModel)
            {
                if (!((BindingContext as ActivityViewModel)?.QuestionnaryTabIsEnabled ?? false))
                {
                    Children.Remove(p2);
                }

                if (!((BindingContext as ActivityViewModel)?.ShowContentTab ?? false))
                {
                    Children.Remove(p3);
                }

                if (!((BindingContext as ActivityViewModel)?.ShowStockTab ?? false))
                {
                    Children.Remove(p4);
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Assigning a view model here raises OnBindingContextChanged, so SetTabs runs before
            // the first tab command below.
            if (BindingContext == null)
            {
                BindingContext = new ActivityViewModel();
            }

            // The first selected tab raises no page-change event, so one call is forced here. The
            // Initialized flag stops the command from repeating each time the page reappears.
            if (!Initialized)
            {
                OnCurrentPageChanged();
                Initialized = true;
            }
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            // Only the selected page is passed. The view model decides what to do with it from its
            // type.
            if (BindingContext != null)
            {
                (BindingContext as ActivityViewModel).TapCommand.Execute(CurrentPage);
            }
        }
    }
}
