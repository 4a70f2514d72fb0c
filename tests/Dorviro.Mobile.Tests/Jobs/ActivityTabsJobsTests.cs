/*
 * Each test works one tab of a started Promotion. Stored rows are checked through the repositories
 * of the database service held by the app's dependency resolver, or through the rows the server
 * side keeps in session.Store. The network state is switched by the DORVIRO_NETWORK environment
 * variable and by StartApp, so stock counts made offline stay local until an activity closes
 * online. One test builds a multiple choice view directly on the main thread, with no navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Dorviro.Mobile.Logic.PageFieldsViews;
using Dorviro.Mobile.Storage.Core.Services;
using SignaturePad.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Dorviro.Mobile.Tests.Jobs
{
    /// <summary>
    /// The tabs of a started Promotion activity (example data): questionnaire, multimedia, stock and information.
    /// </summary>
    public class ActivityTabsJobsTests
    {
        [Fact]
        public async Task QuestionnaireAnswersAreCheckedAndSaved()
        {
            using var session = await StartPromotion();
            session.Execute($"tap {session.WaitForLine("tab tasklistmultiple.png")}");
            session.WaitFor("Smoker?");
            // Questions from the first screen must render above the slider, which comes later.
            Assert.True(session.LineOf("Smoker?") < session.LineOf("slider:"), "the first screen's questions come first");

            session.Execute($"pick {session.LineOf("Smoker?")} 0");
            session.Execute($"type {session.LineOf("Name:")} Ana");
            session.Execute($"type {session.LineOf("E-mail:")} not-an-email");
            session.Execute($"pick {session.LineOf("Tried our brand?") + 1} 0");
            session.Execute($"type {session.LineOf("What did you like?")} The taste");
            session.Execute($"pick {session.LineOf("slider:")} 4");
            session.Execute($"tap {session.LineOf("Kiosk") + 1}");
            session.Execute($"tap {session.LineOf("Bar") + 1}");
            // A stroke is added to the signature pad view object directly, with no screen command.
            session.CurrentPage.Descendants().OfType<SignaturePadView>().Single().AddStroke(new[] { new Point(1, 1), new Point(20, 5) });

            session.Execute($"tap {session.LineOf("[btnSave]")}");
            // An invalid e-mail blocks the whole save, so no answer row may be stored.
            Assert.Contains("E-mail", session.WaitFor("== Alert: Error"));
            session.Execute("ok");
            Assert.Empty(await Answers());

            session.Execute($"type {session.LineOf("E-mail:")} ana@example.com");
            session.Execute($"tap {session.LineOf("[btnSave]")}");
            session.WaitFor("Questionarie saved");
            var answers = (await Answers()).ToDictionary(a => a.QuestionId.Value, a => a.AnswerValue);
            // Question ids map to the stored values; the slider's position 4 is stored as "4".
            Assert.Equal(new[] { "Yes", "Ana", "ana@example.com", "Yes", "The taste", "4" },
                new[] { 1, 2, 3, 5, 6, 8 }.Select(id => answers[id]));
            // The two choices are stored joined by commas, and they are sorted so their order does
            // not matter.
            Assert.Equal(new[] { "Bar", "Kiosk" }, answers[11].Split(',').OrderBy(a => a));
            // The signature answer holds some value once a stroke was drawn.
            Assert.NotEmpty(answers[12]);
        }

        [Fact]
        public async Task MultipleChoiceShowsTheLatestOptionsAndAChoiceSwitchedOffIsCleared()
        {
            using var session = await AppSession.Start();
            session.WaitFor("== LoginPage");
            await Device.InvokeOnMainThreadAsync(() =>
            {
                // The view is bound to a question with the options Daily and Weekly. The question
                // is then replaced by one with Yes and No, and the switches must follow the newer
                // options.
                var question = new DQViewModel(new PageQuestion { QuestionName = "MultipleChoiceFieldView", Options = "Daily, Weekly" });
                var view = new MultipleChoiceFieldView { BindingContext = question };
                question.CurrentPageQuestion = new PageQuestion { QuestionName = "MultipleChoiceFieldView", Options = "Yes, No" };

                var switches = view.Descendants().OfType<Switch>().ToList();
                Assert.Equal(2, switches.Count);
                switches[0].IsToggled = true;
                Assert.Equal("Yes", question.AnswerValue);
                switches[0].IsToggled = false;
                // Switching the only choice off must leave the answer empty.
                Assert.True(string.IsNullOrEmpty(question.AnswerValue));
            });
        }

        [Fact]
        public async Task StockCountSavesAndUploadsEachActivitysOutOfStockProducts()
        {
            using var session = await StartPromotion();
            CountStock(session, "Solvatia Red 10");
            var rows = await DependencyResolver.Current.Get<IDatabaseService>().GetRepository<StockAnalysis>().GetAllAsync();
            // The count stores a row for each of products 1, 2 and 4, and only product 2 is marked
            // out of stock.
            Assert.Equal(new[] { 1, 2, 4 }, rows.Select(r => r.ProductId).OrderBy(id => id));
            Assert.Equal(2, rows.Single(r => r.OutOfStock).ProductId);
            CloseActivity(session);

            // The device then loses the network, so the next activities stay stored until the last one closes online.
            Environment.SetEnvironmentVariable("DORVIRO_NETWORK", "None");
            StartPromotionFromMainPage(session);
            CountStock(session, "Solvatia Red 10");
            CloseActivity(session);
            // Restarting with "None" starts the app offline, and the last StartApp brings it back
            // online.
            session.StartApp("None");
            await StartPromotion(session, offline: true);
            CountStock(session, "Solvatia Red 10");
            CloseActivity(session);
            session.StartApp();
            await StartPromotion(session);
            CountStock(session, "Solvatia Blue 20");
            CloseActivity(session);

            // Each of the four activities is uploaded with its single out-of-stock product:
            // product 2 three times and product 4 once.
            Assert.Equal(new[] { 2, 2, 2, 4 }, session.Store.Rows("activity", null).Select(a => (int)a["stockAnalysis"].AsArray().Single()["productId"]).OrderBy(id => id));
            // The local stock rows are gone once the uploads are done.
            Assert.Empty(await DependencyResolver.Current.Get<IDatabaseService>().GetRepository<StockAnalysis>().GetAllAsync());
            // Four surveys in all, sent either alone or nested in an activity's "surveys" array.
            Assert.Equal(4, session.Store.Rows("survey", null).Count + session.Store.Rows("activity", null).Sum(a => a["surveys"]?.AsArray().Count ?? 0));
        }

        [Fact]
        public async Task StockCountGivesAProductAddedDuringTheActivityANewRow()
        {
            using var session = await StartPromotion();
            var products = DependencyResolver.Current.Get<IDatabaseService>().GetRepository<Product>();
            // Product 2 is saved again under id 90 and a new name, so a product appears that did
            // not exist when the activity started.
            var product = await products.GetAsync<int>(2);
            product.Id = 90;
            product.Name = "Solvatia Red 90";
            await products.SaveAsync(product);

            CountStock(session, "Solvatia Red 90");
            var rows = await DependencyResolver.Current.Get<IDatabaseService>().GetRepository<StockAnalysis>().GetAllAsync();
            Assert.Equal(new[] { 1, 2, 4, 90 }, rows.Select(r => r.ProductId).OrderBy(id => id));
            Assert.Equal(90, rows.Single(r => r.OutOfStock).ProductId);

            // The next activity's rows take other ids: the added row stays.
            Environment.SetEnvironmentVariable("DORVIRO_NETWORK", "None");
            CloseActivity(session);
            StartPromotionFromMainPage(session);
            rows = await DependencyResolver.Current.Get<IDatabaseService>().GetRepository<StockAnalysis>().GetAllAsync();
            // Eight distinct ids: four rows from the first activity and four from the next.
            Assert.Equal(8, rows.Select(r => r.Id).Distinct().Count());
            Assert.Equal(90, rows.Single(r => r.OutOfStock).ProductId);
        }

        [Fact]
        public async Task MultimediaPlaysVideosOpensWebContentAndGames()
        {
            using var session = await StartPromotion();
            session.Execute($"tap {session.WaitForLine("tab videogamesmartphoneportrait.png")}");
            session.WaitFor("[Brand film]");

            session.Execute($"tap {session.LineOf("[Brand film]")}");
            session.WaitFor("== VideoPlayerPage");
            Assert.Equal("https://media.example.com/brand-film.mp4", session.CurrentPage.Descendants().OfType<VideoPlayer>().Single().Source);
            session.Execute($"tap {session.LineOf("[Back]")}");
            session.WaitFor("== MultimediaPage");

            session.Execute($"tap {session.LineOf("[Pack in 3D]")}");
            session.WaitFor("== WebPlayerPage");
            Assert.Equal("https://ar.example.com/pack", ((UrlWebViewSource)session.CurrentPage.Descendants().OfType<WebView>().Single().Source).Url);
            session.Execute($"tap {session.LineOf("[Back]")}");
            session.WaitFor("== MultimediaPage");

            // The game's tappable line is one line above its name.
            var game = session.LineOf("Pack Puzzle") - 1;
            session.Execute($"tap {game}");
            // The game is not installed, so the tap opens its store link.
            Assert.Equal("https://play.example.com/store/apps/details?id=com.dorviro.puzzle", Launcher.LastOpenedUri.ToString());
            // Marking the package as installed makes the second tap start the app instead; finally
            // clears it for the other tests.
            Environment.SetEnvironmentVariable("DORVIRO_INSTALLED_APPS", "com.dorviro.puzzle=dorviro-puzzle");
            try
            {
                session.Execute($"tap {game}");
                Assert.Equal("com.dorviro.puzzle", Android.Content.Context.LastStartedActivity?.PackageName);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DORVIRO_INSTALLED_APPS", null);
            }
        }

        [Fact]
        public async Task InformationTabShowsTheActivityAndClosesIt()
        {
            using var session = await StartPromotion();
            session.Execute($"tap {session.WaitForLine("tab tasklistmultiple.png")}");
            session.WaitFor("Smoker?");
            session.Execute($"type {session.LineOf("Name:")} Ana");
            session.Execute($"tap {session.LineOf("[btnSave]")}");
            session.WaitFor("Questionarie saved");
            session.Execute("ok");

            session.Execute($"tap {session.WaitForLine("tab Info.png")}");
            var screen = session.WaitFor("Kiosk Plaza");
            Assert.Contains("Promotion", screen);
            Assert.Contains("Ana Lopez (ana)", screen);

            session.Execute($"tap {session.LineOf("[btnCloseActivity]")}");
            session.WaitFor("Visit comment");
            // Option 1 of the frequency picker is Weekly.
            session.Execute($"pick {session.LineOf("[0:Daily 1:Weekly]")} 1");
            session.Execute($"type {session.LineOf("Visit comment") + 1} Busy day");
            session.Execute($"tap {session.LineOf("[btnSave]")}");
            session.WaitFor("== MainPage");

            var activity = session.Store.Rows("activity", null).Single();
            // The activity type id must be 3, with the picked frequency and the typed comment.
            Assert.Equal(new[] { "3", "Weekly", "Busy day" }, new[] { "activityTypeId", "valuesConsumerFrequencyAnswer", "genericQuestionAnswer" }.Select(p => activity[p]?.ToString()));
            var answers = session.Store.Rows("survey", null).Single()["questionsAnswers"].AsArray();
            Assert.Contains(answers, a => a["answerValue"]?.ToString() == "Ana");
        }

        /// <summary>
        /// Signs in as ana (past the notice of a device started offline), starts a Promotion activity at Kiosk Plaza and
        /// closes the phone popup the interview opens; on a new session unless one is given.
        /// </summary>
        private static async Task<AppSession> StartPromotion(AppSession session = null, bool offline = false)
        {
            // A fresh session is started only when none is given, so a restarted session keeps its
            // store across activities.
            session ??= await AppSession.Start();
            session.WaitFor("== LoginPage");
            session.Login("ana", "secret");
            // An app started offline shows an alert after login, which must be dismissed before
            // the main page is reachable.
            if (offline)
            {
                session.WaitFor("== Alert");
                session.Execute("ok");
            }

            StartPromotionFromMainPage(session);
            return session;
        }

        private static void StartPromotionFromMainPage(AppSession session)
        {
            session.StartActivity("Promotion");
            session.WaitFor("== Popup");
            // Back closes the phone popup that the interview opens, leaving the activity's tabs.
            session.Execute($"tap {session.LineOf("[Back]")}");
            session.WaitFor("[btnAbortInteraction]");
        }

        /// <summary>
        /// Marks the product out of stock on the stock tab and confirms the count.
        /// </summary>
        private static void CountStock(AppSession session, string product)
        {
            session.Execute($"tap {session.WaitForLine("tab tasklistpen.png")}");
            // The list is ready once this product shows; the product to mark is then found by its
            // bracketed name.
            session.WaitFor("[Solvatia Blue 20]");
            session.Execute($"tap {session.LineOf($"[{product}]")}");
            session.Execute($"tap {session.LineOf("[lblConfirmStock]")}");
            session.WaitFor("Stock saved");
            session.Execute("ok");
        }

        /// <summary>
        /// Closes the activity from the information tab as a weekly visit, back to the main page.
        /// </summary>
        private static void CloseActivity(AppSession session)
        {
            session.Execute($"tap {session.WaitForLine("tab Info.png")}");
            session.Execute($"tap {session.WaitForLine("[btnCloseActivity]")}");
            session.WaitFor("Visit comment");
            // Closes as Weekly, option 1, with no visit comment.
            session.Execute($"pick {session.LineOf("[0:Daily 1:Weekly]")} 1");
            session.Execute($"tap {session.LineOf("[btnSave]")}");
            session.WaitFor("== MainPage");
        }

        private static Task<IList<QuestionAnswer>> Answers()
        {
            // Reads at most 10000 rows from offset 0.
            return DependencyResolver.Current.Get<IDatabaseService>().GetRepository<QuestionAnswer>().GetAllAsync(10000, 0);
        }
    }
}
