/*
 * Shows a key-visual image with three text lines laid over it in horizontal thirds. The image and
 * text bind to properties of the inherited binding context. When the context is an interview view
 * model, the view listens for changes to its KeyVisual property. With no visual, the view releases
 * its explicit height; when a visual is present, it restores the height captured the first time
 * such a context arrived. The overlay is built once in the constructor, after InitializeComponent,
 * because it adds children to the XAML-defined ImageRL layout.
 */
using Dorviro.Mobile.Core.Models;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Details;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.TobaccoMix;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.CigarreteAnimation;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.ImageGallery;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.BrandStory;
using Syncfusion.XForms.TabView;
using System.ComponentModel;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Core.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProposedProductFieldView : ContentView

    {
        /// <summary>
        /// The top label sits inside the stack, while the middle and bottom labels are placed
        /// directly in ImageRL.
        /// </summary>
        private Label TopLabel;
        private Label MidLabel;
        private Label BottomLabel;
        private CustomCachedImage Image;
        private StackLayout stack;

        public ProposedProductFieldView()
        {
            InitializeComponent();
            CreateOverlay();
        }

        /// <summary>
        /// A value of -1 means no height has been captured yet. If HeightRequest is still -1 when a
        /// context arrives, the capture is tried again on the next context change.
        /// </summary>
        private double initialHeightRequested = -1;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is InterviewBaseViewModel viewModel)
            {
                // A handler is added for each interview view model that becomes the binding
                // context.
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
                // The height is captured once, before any collapse, so a later context change
                // while collapsed keeps the height to restore.
                if (initialHeightRequested == -1) initialHeightRequested = HeightRequest;
                if (viewModel.KeyVisual == null)
                {
                    // In Xamarin.Forms, -1 is the unset HeightRequest, so the view falls back to
                    // its measured size instead of the stored height.
                    HeightRequest = -1;
                    ForceLayout();
                }
            }

        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The handler reads the current binding context rather than the sender, and it ignores
            // every property except KeyVisual.
            if (BindingContext is InterviewBaseViewModel)
            {
                var viewModel = (BindingContext as InterviewBaseViewModel);
                if (e.PropertyName == "KeyVisual")
                {
                    if (viewModel.KeyVisual == null)
                    {
                        HeightRequest = -1;
                    }
                    else
                    {
                        // This restores the height captured at the first context change. If that
                        // height was never set, it is -1 and the view stays unsized.
                        HeightRequest = initialHeightRequested;
                    }

                    ForceLayout();
                }
            }
        }

        private void CreateOverlay()
        {
            stack = new StackLayout { BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand };

            TopLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(40, 40, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.White,
                FontSize = 50,
                FontAttributes = FontAttributes.Bold
                
            };
            // All three labels show only when HasSliderCriteria is true. Their bindings have no
            // source, so they resolve against the binding context inherited from this view.
            TopLabel.SetBinding(IsVisibleProperty, new Binding("HasSliderCriteria"));

            TopLabel.SetBinding(Label.TextProperty, new Binding("TextAbove"));

            stack.Children.Add(TopLabel);

            MidLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 50,
                FontAttributes = FontAttributes.Bold
            };
            MidLabel.SetBinding(IsVisibleProperty, new Binding("HasSliderCriteria"));

            MidLabel.SetBinding(Label.TextProperty, new Binding("TextMiddle"));

            // The 40 right margin and end alignment mirror the top label's 40 left and top margin
            // with start alignment.
            BottomLabel = new Label
            {
                Margin = new Thickness(0, 0, 40, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White,
                FontSize = 50,
                FontAttributes = FontAttributes.Bold
            };
            BottomLabel.SetBinding(IsVisibleProperty, new Binding("HasSliderCriteria"));

            BottomLabel.SetBinding(Label.TextProperty, new Binding("TextDown"));

            Image = new CustomCachedImage
            {
                Aspect = Xamarin.Forms.Aspect.AspectFit,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand
            };
            Image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("KeyVisual"));
            Image.BackgroundColor = Color.Transparent;
            // The image is added first and fills the whole layout, so the label areas added after
            // it are drawn above it.
            ImageRL.Children.Add(Image,
                               Constraint.Constant(0),
                               Constraint.Constant(0),
                               Constraint.RelativeToParent((parent) => { return parent.Width; }),
                               Constraint.RelativeToParent((parent) => { return parent.Height; }));

            // The layout is split into thirds of the parent height. With a height of 600, the
            // stack covers y 0 to 200, the middle label 200 to 400, and the bottom label 400 to
            // 600, each spanning the full width.
            ImageRL.Children.Add(stack,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height / 3; }));
            ImageRL.Children.Add(MidLabel,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return parent.Height / 3; }),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height / 3; }));
            ImageRL.Children.Add(BottomLabel,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return parent.Height / 3 * 2; }),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height / 3; }));
        }
    }
}
