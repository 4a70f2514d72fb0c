/*
 * Xamarin.Forms content view whose XAML is compiled at build time; the constructor builds it from
 * that markup.
 */
#pragma warning disable CS1591

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class SliderFieldView : global::Xamarin.Forms.ContentView
	{
		/// <summary>
		/// Child elements declared in the XAML exist only after InitializeComponent returns.
		/// </summary>
		public SliderFieldView () => InitializeComponent ();
	}
}
