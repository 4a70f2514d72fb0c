/*
 * Shows product details and, on platforms other than Android, builds a 3D view once the bound view
 * model asks for it. When the binding context changes, the page moves its PropertyChanged handler
 * to the new ProductDetailViewModel. When that handler sees Show3d turn true, with 3D enabled and
 * a model URL present, it passes the URL and image to Product3dModel. On the first such call it
 * also adds a 3D control and a loading overlay to urhoSurfacePlaceholder, and the overlay is
 * removed when the scene reports it has rendered.
 */
using System;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Shared;
using MvvmHelpers;
using Urho.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductDetailPage : ContentView
    {
#pragma warning disable
        public static bool IsAndroid;
        /// <summary>
        /// Stays null until the first Create3d call, and guards against adding a second control.
        /// </summary>
        private Custom3dControl custom3dControl;
        private int onAppearingCount = 0;
        /// <summary>
        /// Kept in a field so the SceneRendered callback can remove this exact overlay.
        /// </summary>
        private StackLayout _loadingLayout;
        /// <summary>
        /// The view model that holds the handler now, kept so the handler can be detached when the
        /// context changes.
        /// </summary>
        private ProductDetailViewModel _subscribedViewModel;

        public ProductDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a transparent full-size layout with a centred busy indicator, which covers the 3D
        /// control while it loads.
        /// </summary>
        StackLayout CreateLoading()
        {
            var loadingLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Children = {
                    new CustomActivityIndicator(){
                                 VerticalOptions = LayoutOptions.Center,
                                 HorizontalOptions = LayoutOptions.Center,
                                 IsBusy = true }
                }
            };

            return loadingLayout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // On Android no handler is attached here, so this path never builds the 3D view.
            if (Device.RuntimePlatform != Device.Android)
            {
                var viewModel = BindingContext as ProductDetailViewModel;

                // The handler moves from the view model set before to the new one, so setting the
                // same binding context again does not add a duplicate handler.
                if (_subscribedViewModel != viewModel)
                {
                    if (_subscribedViewModel != null)
                        _subscribedViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                    if (viewModel != null)
                        viewModel.PropertyChanged += ViewModel_PropertyChanged;
                    _subscribedViewModel = viewModel;
                }
            }
        }

        protected System.Threading.Tasks.Task OnAppearing()
        {
            return System.Threading.Tasks.Task.FromResult(0);
        }
        void Create3d()
        {
            var viewModel = BindingContext as ProductDetailViewModel;
            if (viewModel == null)
                return;

            // Runs on every call, even when the control already exists, so each later Show3d
            // change passes the current URL and image.
            Product3dModel.SetPackage(new Tuple<string, string>(viewModel.Product3dModelUrl, viewModel.Product3dImage));

            if (custom3dControl == null)
            {

                custom3dControl = new Custom3dControl()
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 400,
                    HeightRequest = 400,
                };
                // Proportional bounds of (1,1,1,1) with All flags make the child fill the
                // placeholder. The overlay is added after the control, so it is drawn on top.
                AbsoluteLayout.SetLayoutBounds(custom3dControl, new Rectangle(1, 1, 1, 1));
                AbsoluteLayout.SetLayoutFlags(custom3dControl, AbsoluteLayoutFlags.All);

                urhoSurfacePlaceholder.Children.Add(custom3dControl);

                _loadingLayout = CreateLoading();
                AbsoluteLayout.SetLayoutBounds(_loadingLayout, new Rectangle(1, 1, 1, 1));
                AbsoluteLayout.SetLayoutFlags(_loadingLayout, AbsoluteLayoutFlags.All);

                urhoSurfacePlaceholder.Children.Add(_loadingLayout);

                Product3dModel.SceneRendered = () => urhoSurfacePlaceholder.Children.Remove(_loadingLayout);
            }
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The handler is only attached to ProductDetailViewModel instances, so this cast
            // matches.
            var vm = sender as ProductDetailViewModel;
            // All four checks must pass. For example, Show3d true with an empty Product3dModelUrl
            // builds nothing.
            if (e.PropertyName == nameof(ProductDetailViewModel.Show3d)
                && vm.Show3d
                && Product3dModel.Is3dEnabled
                && !string.IsNullOrEmpty(vm.Product3dModelUrl))
            {
                Create3d();
            }
        }
    }
}
