/*
 * Maps a slider position to an integer image index on the view model, and swaps the preview image
 * when the model's animation image path changes. Once the binding context becomes the view model,
 * the view subscribes to its property changes and pushes an initial position through the
 * platform's slider handler. Android uses the standard slider and other platforms use the
 * Syncfusion range slider; both handlers feed CalculateImagePosition.
 */
using System;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.CigarreteAnimation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductCigaretteAnimationPage : ContentView
    {
        ImageSource _imageSource;
        double StepValue = 1;

        public ProductCigaretteAnimationPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null && BindingContext is ProductCigaretteAnimationViewModel)
            {
                (BindingContext as ProductCigaretteAnimationViewModel).PropertyChanged += ProductCigaretteAnimationPage_PropertyChanged;
                if (Device.RuntimePlatform == Device.Android)
                {
                    // A synthetic zero value sets ImageIndex to 0 before the user drags anything.
                    Slider_ValueChanged(this, new ValueChangedEventArgs(0, 0));
                }
                else
                {
                    CustomSlider_ValueChanging(this, new Syncfusion.SfRangeSlider.XForms.ValueEventArgs());
                }

            }

        }

        private void ProductCigaretteAnimationPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProductCigaretteAnimationViewModel.AnimationImagePath))
            {
                var vm = BindingContext as ProductCigaretteAnimationViewModel;
                _imageSource = ImageSource.FromFile(vm.AnimationImagePath);
                // The preview updates only when AnimationImagePath itself is raised; other
                // property changes are ignored.
                imgPreview.Source = _imageSource;

            }
        }

        void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            CalculateImagePosition((float)e.NewValue);
        }

        void CustomSlider_ValueChanging(object sender, Syncfusion.SfRangeSlider.XForms.ValueEventArgs e)
        {
            CalculateImagePosition(e.Value);
        }

        void CalculateImagePosition(float pos)
        {
            var vm = BindingContext as ProductCigaretteAnimationViewModel;
            // Calls made before the view model is bound do nothing.
            if (vm == null)
                return;
            // Math.Round rounds halves to even, so with StepValue 1 a position of 2.6 gives index
            // 3, while 2.5 gives 2.
            var rounded = Math.Round(pos / StepValue);
            rounded *= StepValue;
            vm.ImageIndex = (int)rounded;
        }
    }
}
