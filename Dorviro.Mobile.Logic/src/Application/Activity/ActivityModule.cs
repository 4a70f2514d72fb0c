/*
 * Sets up the activity area of the app as a module built on BaseModule. The constructor puts a
 * start page on the navigation stack at once, and RegisterPages pairs each activity page with its
 * view model. Entering the module sends the user to the tabbed activity page. The pages registered
 * here include survey start, video, web, questionnaire, multimedia, stock, information and
 * interview pages.
 */
using Dorviro.Mobile.Core.Application;
using Dorviro.Mobile.Core.Services.IoC;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Infrastructure.Application;
using Dorviro.Mobile.Infrastructure.Behaviors;
using Dorviro.Mobile.Logic.Application.Activity.Activity;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Information;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Multimedia;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Questionnarie;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Stock;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Video;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Web;
using Dorviro.Mobile.Logic.Application.Login;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Services;
using Xamarin.Forms;
namespace Dorviro.Mobile.Logic.Application.Activity
{
    public class ActivityModule : BaseModule
    {
        public ActivityModule(IApplicationLoader applicationLoader, IDependencyResolver dependencyResolver) 
            : base(applicationLoader, dependencyResolver)
        {
            // The start page is created directly with new rather than through a registered pair,
            // and it is shown without animation.
            Navigation.PushAsync(new InitialPage(), false);
        }

        public override void InitializeModule()
        {
        }

        /// <summary>
        /// The page and args passed in are ignored. Navigation goes to ActivityTabbedPage with null
        /// arguments, NavigationMode.New and no animation. Because the method is async void, an
        /// exception from the navigation is not returned to the caller.
        /// </summary>
        public override async void OnNavigateToModule(Page page, object args)
        {
            
            await NavigationService.NavigateToAsync<ActivityTabbedPage>(null, NavigationMode.New, false);
        }

        public override void RegisterPages()
        {
            // Each call links a page type to its view model type.
            Register<SurveyStartPage, SurveyStartPageViewModel>();
            
            Register<ActivityTabbedPage, ActivityViewModel>();
            Register<VideoPlayerPage, VideoPlayerViewModel>();
            Register<WebPlayerPage, WebPlayerViewModel>();
            Register<QuestionnariePage, QuestionnarieViewModel>();
            Register<MultimediaPage, MultimediaViewModel>();
            Register<StockPage, StockViewModel>();
            Register<InformationPage, InformationViewModel>();
            Register<InterviewProductPage, InterviewProductViewModel>();
            Register<InterviewNavigationPage, InterviewNavigationViewModel>();
            

        }
    }
}
