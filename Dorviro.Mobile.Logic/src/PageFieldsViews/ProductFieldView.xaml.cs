/*
 * Builds a tabbed product view from an interview view model, with one tab per product page. The
 * constructor only styles the tab strip. Tabs are rebuilt by CreateTabs, which the view model
 * triggers through the callback installed when the binding context changes. The detail tab always
 * comes first, and the other pages follow in a fixed order, each only when its flag is true.
 * Tapping a tab tells that page's view model it has been navigated to.
 */
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using System;
using Syncfusion.XForms.TabView;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Details;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.ImageGallery;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.BrandStory;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.TobaccoMix;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.CigarreteAnimation;
using Dorviro.Mobile.Logic.Application.Helpers;
using Dorviro.Mobile.Core.Application.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductFieldView : ContentView

    {
        private TabItemCollection Items;
        public ProductFieldView()
        {
            InitializeComponent();

            // The semi-transparent white indicator is the fallback, used when the primary color
            // resource lookup returns null.
            SelectionIndicatorSettings selectionIndicator = new SelectionIndicatorSettings { Color = Color.FromHex("#66FFFFFF") };
            var color = Dorviro.Mobile.Logic.Application.Helpers.Resources.GetResourceValue(Constants.PrimaryColor);
            // The resource value is turned into text and parsed as a hex color, so the resource is
            // expected to hold a hex color string.
            if (color != null)
                selectionIndicator.Color = Color.FromHex(color.ToString());
            selectionIndicator.Position = SelectionIndicatorPosition.Top;
            selectionIndicator.StrokeThickness = 5;
            TabContainer.SelectionIndicatorSettings = selectionIndicator;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context, including null, leaves the existing callback untouched.
            if (!(BindingContext is InterviewBaseViewModel context))
            {
                return;
            }

            // Tabs are not built here. They are built each time the view model invokes this
            // callback. Because this is an assignment, any earlier callback on the same view model
            // is replaced rather than chained.
            context.OnMenuItemEnabledChanged = () => CreateTabs();
        }        

        public void CreateTabs()
        {
            if (!(BindingContext is InterviewBaseViewModel context))
            {
                return;
            }

            // The tab collection is rebuilt and assigned on the main thread, so the callback can
            // be raised from any thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Each call makes a new collection and new page instances, so earlier pages are
                // dropped rather than reused.
                Items = new TabItemCollection();
                var productDetailPage = new ProductDetailPage();
                productDetailPage.BindingContext = context.ProductDetailVM;
                Items.Add(new SfTabItem()
                {
                    Content = productDetailPage,
                    ImageSource = "officeshelf.png",
                    FontIconFontFamily = "121iconfonts"
                });
                // Only a flag equal to true adds the tab. The optional tabs keep this order:
                // tobacco mix, cigarette animation, image gallery, brand story.
                if (context.TobaccoMixTabIsEnabled == true)
                {
                    var tobaccoMixPage = new ProductTobaccoMixPage();
                    tobaccoMixPage.BindingContext = context.ProductTobaccoMixVM;
                    Items.Add(new SfTabItem()
                    {
                        Content = tobaccoMixPage,
                        ImageSource = "monitorcamera.png",
                        FontIconFontFamily = "121iconfonts"
                    });
                }
                if (context.CigaretteTabIsEnabled == true)
                {
                    var cigaretteAnimationPage = new ProductCigaretteAnimationPage();
                    cigaretteAnimationPage.BindingContext = context.ProductCigaretteAnimationVM;
                    Items.Add(new SfTabItem()
                    {
                        Content = cigaretteAnimationPage,
                        ImageSource = "ecologyleafmovie.png",
                        FontIconFontFamily = "121iconfonts"
                    });

                }
                if (context.ImageGalleryTabIsEnabled == true)
                {
                    var imageGalleryPage = new ProductImageGalleryPage();
                    imageGalleryPage.BindingContext = context.ProductImageGalleryVM;
                    Items.Add(new SfTabItem()
                    {
                        Content = imageGalleryPage,
                        ImageSource = "printreel.png",
                        FontIconFontFamily = "121iconfonts"
                    });
                }
                if (context.BrandStoryTabIsEnabled == true)
                {
                    var productBrandStoryPage = new ProductBrandStoryPage();
                    productBrandStoryPage.BindingContext = context.ProductBrandStoryVM;
                    Items.Add(new SfTabItem()
                    {
                        Content = productBrandStoryPage,
                        ImageSource = "ecologyleafbook.png",
                        FontIconFontFamily = "121iconfonts"
                    });
                }

                // Setting the header count to the number of tabs shows every header at once. For
                // example, details plus image gallery gives 2 headers sharing the strip.
                TabContainer.VisibleHeaderCount = Items.Count;
                TabContainer.Items = Items;
            });

        }

        private async void TabContainer_TabItemTapped(object sender, TabItemTappedEventArgs e)
        {
            if (!(BindingContext is InterviewBaseViewModel context))
            {
                return;
            }
            // Each tab's content is a page whose binding context was set in CreateTabs to a sub
            // view model. That view model gets its navigation hook called with a null parameter.
            await ((e.TabItem.Content as ContentView).BindingContext as INavigableViewModel).OnNavigatedAsync(null);
        }
    }
}
