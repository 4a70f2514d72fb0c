/*
 * Code-behind for a XAML-compiled view whose constructor only builds its markup-defined content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.ConsumerProfile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectCustomerTypePopup
    {
        public SelectCustomerTypePopup ()
		{
			// Generated from the XAML; skipping it leaves the view's elements unbuilt.
			InitializeComponent ();
		}
	}
}
