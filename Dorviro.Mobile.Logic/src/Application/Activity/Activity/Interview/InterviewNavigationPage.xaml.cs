/*
 * Hosts the interview screens as a bar-less navigation stack, registers itself on
 * App.SurveyNavigationPage, and opens with an InterviewBasePage.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterviewNavigationPage : NavigationPage
    {
        private bool _initialized;

        public InterviewNavigationPage()
        {
            NavigationPage.SetHasNavigationBar(this, false); 
            InitializeComponent();

            App.SurveyNavigationPage = this;
            // The push task is not awaited, and false skips the animation.
            Navigation.PushAsync(new InterviewBasePage(), false);
        }
    }
}
