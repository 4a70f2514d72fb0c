/*
 * Drives the signed-in app through Tasting activities by scripted screen commands. Each test signs
 * in with SignIn, starts an activity, and walks its pages through helpers that type, tap and wait
 * on the rendered screen text. The helpers find controls by the line a label holds in the rendered
 * screen, so they depend on the layout as text. Results are checked on the screen, in the local
 * SQLite database opened from the session's data folder, and in the rows the server side stores or
 * returns over HTTP. Several tests give SignIn a copy of the example data with single settings
 * swapped by string replacement.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xunit;

namespace Dorviro.Mobile.Tests.Jobs
{
    /// <summary>
    /// An activity from the main screen to the upload, on the example data's Tasting activity type.
    /// </summary>
    public class ActivityJobsTests
    {
        // The example data names the animation and gallery folders from the repository root, where the app starts.
        static readonly string s_data = AppSession.ExampleData.Replace("\"stubs/Server/files/",
            "\"" + Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "Server", "files")) + "/");

        /// <summary>
        /// Tomorrow's date must be turned back to today, and the typed start time must become the
        /// stored activity's start.
        /// </summary>
        [Fact]
        public void StartActivityRefusesFutureDateAndStartsAtPickedTime()
        {
            using var session = SignIn();
            // The field sits on the line below the "Date" label; after a future date is typed, it
            // must read today's date in the current culture's short form.
            Type(session, "Date", DateTime.Today.AddDays(1).ToString("d", CultureInfo.CurrentCulture));
            Assert.Contains(DateTime.Today.ToString("d", CultureInfo.CurrentCulture), Line(session, "Date", 1));

            Type(session, "Start time", "09:30");
            session.StartActivity("Tasting");

            session.WaitFor("lblConsumerPhoneNumber");
            // Back leaves the phone screen for the activity's tab page, where the info and message
            // tabs show.
            session.Execute($"tap {session.LineOf("[Back]")}");
            Assert.Contains("tab Info.png", session.WaitFor("tab ecologyglobemessage.png *"));
            var activity = Database(session).Table<Activity>().Single();
            // "09:30" is 9.5 hours after midnight, so the stored start is today plus 9.5 hours.
            Assert.Equal(DateTime.Today.AddHours(9.5), activity.StartTimeActivity.DateTime);
            // Account, municipality and activity type ids are compared as one tuple; the expected
            // values come from the example data.
            Assert.Equal((1, 1, 2), (activity.AccountId, activity.MunicipalityId, activity.ActivityTypeId));
        }

        [Fact]
        public void InterviewChecksMandatoryAndFormatsAndGoesBackAndOn()
        {
            using var session = SignIn();
            session.StartActivity("Tasting");
            ConfirmOtp(session);

            // A second tap while the first one is still at work is not taken: one check, one message.
            var next = session.LineOf("[btnNextStep]");
            // Both taps use the line found once, so the second tap hits the same button while the
            // first check is still running.
            session.Execute($"tap {next}");
            session.Execute($"tap {next}");
            Alert(session, "Please select gender");
            // The pause leaves time for a second alert to appear. The screen must still show the
            // gender question, which proves the second tap raised no alert.
            Thread.Sleep(500);
            Assert.Contains("Gender*", session.Screen.Render());
            Profile(session);
            Next(session);
            Next(session);
            // Each failing field gets its own alert in turn: the empty name, then the phone
            // length, then the e-mail. The page advances only once all of them pass.
            Alert(session, "Please enter the name");
            Type(session, "Name*", "Ana", 0);
            Type(session, "Phone:", "12345", 0);
            Type(session, "E-mail:", "ana@", 0);
            Next(session);
            // "12345" has 5 digits, under the minimum of 9; the "171234567" typed next has exactly
            // 9.
            Alert(session, "Min phone length: 9");
            Type(session, "Phone:", "171234567", 0);
            Next(session);
            Alert(session, "Invalid email");
            Type(session, "E-mail:", "ana@example.com", 0);
            Next(session);
            session.WaitFor("== Page 2");

            // Going back must keep the answers typed on the earlier page.
            session.Execute($"tap {session.LineOf("[btnPreviousStep]")}");
            Assert.Contains("Name*: Ana_", session.WaitFor("== Page 1"));
            Next(session);
            Next(session);
            session.WaitFor("== Page 3");
        }

        [Fact]
        public void InterviewShowsTheEleventhConfigurableFieldsOwnQuestion()
        {
            // A question row for configurable field 6; the test copies it with id 99, field 11 and
            // order 5, so field 11's question comes right after field 6's.
            const string f6 = "{ \"id\": 4, \"lastUpdate\": \"2026-01-01T00:00:00Z\", \"delete\": false, \"pageConfigurationId\": 1, \"pageValueId\": 1, \"questionName\": \"ConfigurableF6FieldView\", \"questionOrder\": 4 },";
            // Turns on field 11 as a mandatory phone-number field labelled "Second phone" by
            // inserting its settings before field 6's flag. If the searched text is absent,
            // Replace leaves the data as it was and the assertion below fails.
            var data = s_data.Replace("\"selectedConfigurableField6\": true,", "\"selectedConfigurableField11\": true, \"configurableField11\": \"Second phone\", \"isConfigurableField11PhoneNumber\": true, \"mandatoryConfigurableField11\": true, \"selectedConfigurableField6\": true,")
                .Replace(f6, f6 + f6.Replace("\"id\": 4", "\"id\": 99").Replace("F6FieldView\", \"questionOrder\": 4", "F11FieldView\", \"questionOrder\": 5"));
            using var session = SignIn(data);
            session.StartActivity("Tasting");
            ConfirmOtp(session);
            // Being a phone-number field, the eleventh field shows under its own label with a
            // mandatory country code picker.
            Assert.Contains("Country code* [0:+880]", session.WaitFor("Second phone: _"));
        }

        [Fact]
        public void OtpIsSentRefusedWhenWrongResentAndConsentLetterAcceptedOrRejected()
        {
            using var session = SignIn();
            session.StartActivity("Tasting");
            SendCode(session, 1);
            // A wrong code must be refused with an alert, and the interview must not start.
            EnterCode(session, "0000");
            Alert(session, "OTP did not match!");

            session.WaitFor("[btnResend]");
            session.Execute($"tap {session.LineOf("[btnResend]")}");
            // The resend must record a second message before the test goes on.
            Code(session, 2);
            session.Execute($"tap {session.LineOf("[btnCancel]")}");
            // Cancelling and confirming the number again sends a third code.
            SendCode(session, 3);
            // Of the three codes sent, two stored rows carry status 0 before the third code is
            // entered.
            Assert.Equal(2, Database(session).Table<OTP>().Count(o => o.OTPStatus == 0));
            // Only the newest code is entered, and it opens the interview.
            EnterCode(session, Code(session, 3));
            session.WaitFor("Gender*");

            session.Execute($"tap {session.LineOf("[Consent letter]")}");
            // The consent letter is accepted only with its checkbox ticked; the flag is read from
            // the interview service's current survey.
            session.Execute($"tap {session.LineOf("CheckBox")}");
            session.Execute($"tap {session.LineOf("[btnAccept]")}");
            session.WaitFor("Gender*");
            Assert.True(Interview.CurrentSurvey.ConsentLetter);
            session.Execute($"tap {session.LineOf("[Consent letter]")}");
            // Rejecting the letter returns to the phone screen and clears the flag.
            session.Execute($"tap {session.LineOf("[btnReject]")}");
            session.WaitFor("lblConsumerPhoneNumber");
            Assert.False(Interview.CurrentSurvey.ConsentLetter);
        }

        [Fact]
        public void OtpExpiresAndLimitsInterviewsOfANumber()
        {
            // Validity is cut to 2 and the per-number limit to 1. With validity set to 2, the 3 s
            // pause below must be long enough for the code to be refused as expired.
            var data = s_data.Replace("\"otpValidityTime\": 120", "\"otpValidityTime\": 2").Replace("\"otpLimit\": 2", "\"otpLimit\": 1");
            using var session = SignIn(data);
            session.StartActivity("Tasting");
            SendCode(session, 1);
            Thread.Sleep(3000);
            EnterCode(session, Code(session, 1));
            Alert(session, "OTP expired!");

            session.Execute($"tap {session.LineOf("[btnCancel]")}");
            SendCode(session, 2);
            EnterCode(session, Code(session, 2));
            session.WaitFor("Gender*");
            // The number has now had one interview, so after an abort, confirming it again must
            // hit the limit of 1.
            session.Execute($"tap {session.LineOf("[btnAbortInteraction]")}");
            session.WaitFor("lblConsumerPhoneNumber");
            Type(session, "lblConsumerPhoneNumber", "1712345678", 2);
            session.Execute($"tap {session.LineOf("[btnConfirm]")}");
            Alert(session, "This user is already interviewed!");
        }

        [Fact]
        public void ProductPageShowsTheProposedProductTabs()
        {
            using var session = SignIn();
            session.StartActivity("Tasting");
            ConfirmOtp(session);
            Profile(session);
            Next(session);
            Questions(session);
            Next(session);
            Next(session);

            // The proposed product's name must show with its price.
            Assert.Contains("Solvatia Red 20", session.WaitFor("€ 5.20"));
            // The current page's binding context is the interview view model, and its tab view
            // models hold the file paths checked below.
            var interview = (InterviewBaseViewModel)session.CurrentPage.BindingContext;
            // A rendered tab item at index 4 means the product page has at least five tabs.
            Assert.Contains("4:Syncfusion.XForms.TabView.SfTabItem", session.Screen.Render());
            Assert.Equal("files/tobaccomix.png", interview.ProductTobaccoMixVM.ImageFilePath);
            Assert.Equal("files/brandstory.png", interview.ProductBrandStoryVM.ImageFilePath);
            // Only file names are compared, because the class field turns the gallery folder in
            // the example data into an absolute path.
            Assert.Equal(new[] { "picture1.png", "picture2.png" }, interview.ProductImageGalleryVM.ImagesFiles.Select(i => Path.GetFileName(i.Image)));
            // Animation frames are matched by their name prefix only.
            Assert.StartsWith("frame", Path.GetFileName(interview.ProductCigaretteAnimationVM.AnimationImagePath));
        }

        /// <summary>
        /// With the matrix's products and the activity type's own out of stock nothing is proposed, and the
        /// product page shows the activity type's product.
        /// </summary>
        [Fact]
        public void ProductPageShowsTheActivityTypesProductWhenNoProposalIsInStock()
        {
            // The stock tab is switched on so that products can be marked out of stock before the
            // interview.
            using var session = SignIn(s_data.Replace("\"showStockTab\": false, \"showContentTab\": false, \"showAlterntiveBrand\": true",
                "\"showStockTab\": true, \"showContentTab\": false, \"showAlterntiveBrand\": true"));
            session.StartActivity("Tasting");
            session.WaitFor("lblConsumerPhoneNumber");
            session.Execute($"tap {session.LineOf("[Back]")}");
            session.Execute($"tap {session.WaitForLine("tab tasklistpen.png")}");
            session.WaitFor("[Solvatia Red 10]");
            // Tapping both products on the stock tab marks them out of stock. The confirmation
            // then saves the count.
            session.Execute($"tap {session.LineOf("[Solvatia Red 20]")}");
            session.Execute($"tap {session.LineOf("[Solvatia Red 10]")}");
            session.Execute($"tap {session.LineOf("[lblConfirmStock]")}");
            Alert(session, "Stock saved");
            session.Execute($"tap {session.WaitForLine("tab ecologyglobemessage.png")}");

            Profile(session);
            Next(session);
            Questions(session);
            Next(session);
            // The product shown is the activity type's own, since nothing proposed is in stock.
            Assert.Contains("Solvatia Red 20", session.WaitFor("€ 5.20"));
        }

        [Fact]
        public void VisitAfterTastingShowsNoTastingProductTabs()
        {
            using var session = SignIn();
            session.StartActivity("Tasting");
            session.WaitFor("lblConsumerPhoneNumber");
            // The Tasting activity is closed with a frequency answer first, so that the Visit
            // starts after it.
            session.Execute($"tap {session.LineOf("[btnCloseActivity]")}");
            session.Pick("phSelectAValue", "Weekly");
            session.Execute($"tap {session.LineOf("[btnSave]")}");

            session.StartActivity("Visit");
            session.WaitFor("lblConsumerPhoneNumber");
            session.Execute($"tap {session.LineOf("[Back]")}");
            session.Pick("[0:msgMan", "msgMan");
            session.Pick("SfSegmentItem", "Syncfusion.XForms.Buttons.SfSegmentItem");
            session.Pick("[0:msgYes", "msgYes");
            session.Pick("phSelectSubBrand", "Rival");
            session.Pick("phSelectCurrentProduct", "Rival King 20");
            Next(session);

            // Only the tab at index 0 may show, so none of the Tasting product tabs appear.
            Assert.DoesNotContain("1:Syncfusion.XForms.TabView.SfTabItem", session.WaitFor("0:Syncfusion.XForms.TabView.SfTabItem"));
        }

        [Fact]
        public void ConclusionGivesTheRulesIncentivesAndClosingBeforeTheStartIsRefused()
        {
            using var session = SignIn();
            // With a start at 23:59:59, a close earlier that day falls before the start, and the
            // save at the end is refused.
            Type(session, "Start time", "23:59:59");
            session.StartActivity("Tasting");
            ToConclusion(session);

            session.Pick("[0:msgYes", "msgYes");
            // The second incentive shows only after a quantity is entered.
            var screen = session.WaitFor("Lighter");
            Assert.DoesNotContain("Cap", screen);
            Type(session, "lblProductQuantity", "2", 0);
            session.WaitFor("Cap");
            var incentives = ((InterviewBaseViewModel)session.CurrentPage.BindingContext).IncentiveData;
            // The incentives come in the order Cap then Lighter, and only Lighter forces a
            // quantity.
            Assert.Equal(new[] { ("Cap", false), ("Lighter", true) }, incentives.Select(i => (i.IncentiveName, i.EnableForceQty)));
            Next(session);
            Alert(session, "Current interview is completed.");

            var survey = session.Store.Rows("survey", null).Single();
            // The stored survey row holds both incentive names and the quantity of 2 typed above.
            Assert.Equal(("Cap", "Lighter", 2), ((string)survey["incentive1Name"], (string)survey["incentive2Name"], (int)survey["incentiveQuantity"]));
            // Answers are keyed by page question id; ids 5 and 7 hold the name and the phone that
            // Questions types.
            var answers = survey["questionsAnswers"].AsArray().ToDictionary(a => (int)a["pageQuestionId"], a => (string)a["answerValue"]);
            Assert.Equal(("Ana", "171234567"), (answers[5], answers[7]));
            session.WaitFor("lblConsumerPhoneNumber");
            session.Execute($"tap {session.LineOf("[btnCloseActivity]")}");
            session.WaitFor("[btnSave]");
            session.Execute($"tap {session.LineOf("[btnSave]")}");
            Alert(session, "msgInvalidEndTime");
        }

        [Fact]
        public void ClosedActivityIsUploadedWithItsOtpData()
        {
            using var session = SignIn();
            session.StartActivity("Tasting");
            ConfirmOtp(session);
            session.Execute($"tap {session.LineOf("[btnAbortInteraction]")}");
            session.WaitFor("lblConsumerPhoneNumber");
            session.Execute($"tap {session.LineOf("[btnCloseActivity]")}");
            session.Pick("phSelectAValue", "Weekly");
            Type(session, "Visit comment", "All good");
            session.Execute($"tap {session.LineOf("[btnSave]")}");
            session.WaitFor("[Start activity]");

            // Get reads the server's activity list, which proves the closed activity was uploaded
            // with its close answers.
            var activity = Get(session, "activities").Single();
            Assert.Equal(("Weekly", "All good"), ((string)activity["valuesConsumerFrequencyAnswer"], (string)activity["genericQuestionAnswer"]));
            var otp = Get(session, "otpdata").Single();
            Assert.True((bool)otp["isSuccessful"]);
            // Every local OTP row must be marked as uploaded after the close.
            Assert.All(Database(session).Table<OTP>().ToList(), o => Assert.True(o.IsUploaded));
        }

        static AppSession SignIn(string data = null)
        {
            // Start is blocked on with Result. A null argument uses the class's example data.
            var session = AppSession.Start(data ?? s_data).Result;
            session.WaitFor("== LoginPage");
            session.Login("ana", "secret");
            // The main screen is ready once its activity type picker renders.
            session.WaitFor("Activity type [");
            return session;
        }

        /// <summary>
        /// Asks for a code for the consumer's phone and waits until the backend stand-in has recorded the count-th one.
        /// </summary>
        static void SendCode(AppSession session, int count)
        {
            // The phone field is two lines below its label.
            session.WaitFor("lblConsumerPhoneNumber");
            Type(session, "lblConsumerPhoneNumber", "1712345678", 2);
            session.Execute($"tap {session.LineOf("[btnConfirm]")}");
            Code(session, count);
        }

        /// <summary>
        /// The code of the count-th message the backend stand-in has recorded as sent.
        /// </summary>
        static string Code(AppSession session, int count)
        {
            // Polls up to 100 times at 100 ms, about 10 s, for at least count messages. If they
            // never come, the index below throws.
            for (var i = 0; i < 100 && session.Store.Rows("sentotp", null).Count < count; i++)
            {
                Thread.Sleep(100);
            }

            // The code is the last space-separated word of the message.
            return ((string)session.Store.Rows("sentotp", null)[count - 1]["message"]).Split(' ').Last();
        }

        static void EnterCode(AppSession session, string code)
        {
            // The four digit boxes are on the four lines after the label; a code shorter than four
            // characters throws.
            var first = session.LineOf("lblEnterOTP") + 1;
            for (var i = 0; i < 4; i++)
            {
                session.Execute($"type {first + i} {code[i]}");
            }

            session.Execute($"tap {session.LineOf("[btnConfirm]")}");
        }

        static void ConfirmOtp(AppSession session)
        {
            SendCode(session, 1);
            EnterCode(session, Code(session, 1));
            session.WaitFor("Gender*");
        }

        /// <summary>
        /// From the first page to the conclusion page.
        /// </summary>
        static void ToConclusion(AppSession session)
        {
            ConfirmOtp(session);
            Profile(session);
            Next(session);
            Questions(session);
            Next(session);
            Next(session);
            session.WaitFor("€ 5.20");
            Next(session);
            session.WaitFor("[0:Solvatia Red 20*]");
        }

        /// <summary>
        /// The rows a GET of the backend stand-in's upload list returns.
        /// </summary>
        static JsonArray Get(AppSession session, string list)
        {
            // The service URL comes from the session's settings.json, so requests reach the server
            // this session uses.
            var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(session.DataFolder, "settings.json")));
            using var client = new HttpClient { BaseAddress = new Uri((string)settings["ServiceUrl"]) };
            // Signs in with the test user's credentials and sends the returned access token as a
            // bearer header on the list request.
            var identity = client.PostAsJsonAsync("api/v1/users/authenticate", new { username = "ana", password = "secret" }).Result.Content.ReadFromJsonAsync<JsonObject>().Result;
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)identity["accessToken"]);
            // The rows are the "data" array of the JSON object the list request returns.
            return client.GetFromJsonAsync<JsonObject>("api/v1/" + list).Result["data"].AsArray();
        }

        static void Profile(AppSession session)
        {
            session.Pick("[0:msgMan", "msgMan");
            session.Pick("phSelectSubBrand", "Rival");
            session.Pick("phSelectCurrentProduct", "Rival King 20");
        }

        static void Questions(AppSession session)
        {
            Type(session, "Name*", "Ana", 0);
            Type(session, "Phone:", "171234567", 0);
        }

        /// <summary>
        /// Taps next and waits until the next page or an alert shows.
        /// </summary>
        static void Next(AppSession session)
        {
            // The first rendered line identifies the page; after the tap, waiting ends when it
            // changes or after about 10 s, with no failure on a timeout.
            var page = session.Screen.Render().Split('\n')[0];
            // As a user does, Next is tapped once it is enabled again after the last check's message.
            for (var i = 0; i < 100 && session.CurrentPage.Descendants().OfType<Xamarin.Forms.Button>().Any(b => b.Text == "btnNextStep" && !b.IsEnabled); i++)
            {
                Thread.Sleep(100);
            }

            session.Execute($"tap {session.LineOf("[btnNextStep]")}");
            for (var i = 0; i < 100 && session.Screen.Render().StartsWith(page); i++)
            {
                Thread.Sleep(100);
            }
        }

        static void Alert(AppSession session, string message)
        {
            session.WaitFor(message);
            session.Execute("ok");
        }

        /// <summary>
        /// Types into the line below the label (offset 1), or into the line holding the text (offset 0).
        /// </summary>
        static void Type(AppSession session, string label, string text, int offset = 1)
        {
            // LineOf gives the label's line, and the offset picks the target line from it.
            session.Execute($"type {session.LineOf(label) + offset} {text}");
        }

        static string Line(AppSession session, string label, int offset)
        {
            // Returns the rendered line that lies offset lines after the label's line.
            return session.Screen.Render().Split('\n')[session.LineOf(label) + offset];
        }

        /// <summary>
        /// Resolves the app's interview service from its dependency resolver on each access.
        /// </summary>
        static Logic.Services.InterviewService Interview => Mobile.Core.DependencyResolver.Current.Get<Logic.Services.InterviewService>();

        static SQLite.SQLiteConnection Database(AppSession session)
        {
            // Opens a new connection to the session's database file on each call.
            return new SQLite.SQLiteConnection(Path.Combine(session.DataFolder, "dorviro.db"));
        }
    }
}
