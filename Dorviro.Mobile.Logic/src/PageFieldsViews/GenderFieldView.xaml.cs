/*
 * Content view built entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenderFieldView : ContentView {
        public GenderFieldView() => InitializeComponent();

        /// <summary>
        /// Only forwards to the base, changing no binding behaviour.
        /// </summary>
        protected override void OnBindingContextChanged() => base.OnBindingContextChanged();
    }
}
