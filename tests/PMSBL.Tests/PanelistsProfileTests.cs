/*
 * Exercises the profiling-answer, registration and app-validation calls of
 * PanelistProfilingDataManager against the database, reading results back through other managers
 * or direct SQL to confirm what was stored. Each test creates its own market, questions, campaigns
 * and unique e-mail addresses through the Panel helpers. They share only reference rows looked up
 * by fixed values, such as market 2, a known postal code or a country code. The Answers helper
 * flattens a panelist's stored answers to "question=answer" strings, which lets one assertion
 * compare a whole answer set and its order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Entity.PSWebService;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    public class PanelistsProfileTests
    {
        /// <summary>
        /// Reads through a manager instance separate from the one doing the saves; the list keeps
        /// the order PanelistProfileGet returns, which the exact-sequence assertions rely on.
        /// </summary>
        static List<string> Answers(int panelist) =>
            new PanelistProfilingDataManager().PanelistProfileGet(Params("PanelistId", panelist)).Select(a => a.QuestionId + "=" + a.Answer).ToList();

        /// <summary>
        /// Walks one panelist through every save entry point in turn; later steps depend on the
        /// answers earlier ones left behind, so the order of the blocks matters.
        /// </summary>
        [Fact]
        public void ProfileAnswersAreSavedInEveryShape()
        {
            // Only q1 and q2 are attached to the campaign; q3 is answered anyway, and its answers
            // are stored, so saves are not limited to the campaign's questions.
            int q1 = Panel.Question("Diet"), q2 = Panel.Question("Sport"), q3 = Panel.Question("Brands");
            int market = Panel.Market();
            int campaign = Panel.Campaign(market, 30, false, q1, q2);
            var p = Register(Panel.NewEmail(), campaign);
            PanelistProfilingDataManager manager = new PanelistProfilingDataManager();

            // Every row carries the panelist id; QuestionId is a short, hence the cast.
            Func<int, string, PanelistProfilingData> row = (q, a) => new PanelistProfilingData { PanelistId = p.Panelist, QuestionId = (short)q, Answer = a };
            // Two answers to q3 are both kept, so one question can hold several answers.
            Assert.True(manager.PanelistProfileSave(new List<PanelistProfilingData> { row(q1, "veg"), row(q3, "A"), row(q3, "B") }));
            Assert.Equal(new[] { q1 + "=veg", q3 + "=A", q3 + "=B" }, Answers(p.Panelist));
            // The row read back is edited and saved again, which updates the existing answer
            // through the same call.
            var saved = manager.PanelistProfileGet(Params("PanelistId", p.Panelist, "QuestionId", q1)).Single();
            saved.Answer = "vegan";
            Assert.True(manager.PanelistProfileSave(new List<PanelistProfilingData> { saved, row(q3, "C") }));
            // The second save replaces the whole set: the A and B answers to q3 are gone, leaving
            // the updated q1 answer and the new C.
            Assert.Equal(new[] { q1 + "=vegan", q3 + "=C" }, Answers(p.Panelist));
            Assert.Equal(2, new PanelistProfilingDataManager().PanelistProfileGetData(Params("PanelistId", p.Panelist)).Count);

            // Answers and profile fields travel together; the fields are @-prefixed parameters,
            // and the first name is read back through the summary report.
            Assert.True(manager.PanelistMyProfileSave(new List<PanelistProfilingData> { row(q3, "D") }, Params("@PanelistId", p.Panelist, "@FirstName", "Meera")));
            Assert.Equal("Meera", new PanelistSummaryReportManager().PanelistSummaryGet(p.Panelist, null).FirstName);
            Assert.Equal(q3 + "=D", Answers(p.Panelist).Last());

            // The first mode-3 save against the panelist campaign returns 2 and the repeat returns
            // 1, while PointsEarned shows the campaign's 30 points only once, so saving again
            // awards nothing more.
            Assert.Equal(2, manager.PanelistProfileSaveMode3(new List<PanelistProfilingData> { row(q2, "tennis") }, Params("@PanelistCampaignId", p.PanelistCampaign)));
            Assert.Equal(1, manager.PanelistProfileSaveMode3(new List<PanelistProfilingData> { row(q2, "golf") }, Params("@PanelistCampaignId", p.PanelistCampaign)));
            Assert.Equal(30, new PanelistSummaryReportManager().PanelistSummaryGet(p.Panelist, null).PointsEarned);

            // A second campaign of the same market, worth 7 points and holding only q1, serves as
            // the pop-up profiler.
            int popup = Panel.Campaign(market, 7, false, q1);
            // Saving by panelist and campaign id returns 2 and creates the panelist's link to that
            // campaign, which the next assertion finds as the only one.
            Assert.Equal(2, manager.PopUpProfilerPanelistProfilingDataSaveMode3(new List<PanelistProfilingData> { row(q1, "omni") }, Params("@PanelistId", p.Panelist, "@CampaignId", popup)));
            Assert.Equal(p.Panelist, new PanelistCampaignManager().PanelistCampaignGet(Params("CampaignId", popup)).Single().PanelistId);
            // With both ids zero there is no panelist campaign to save against, and the result is
            // 0.
            Assert.Equal(0, manager.PanelistProfileSaveMode3(new List<PanelistProfilingData> { Panel.Answer(q2, "x") }, Params("@PanelistCampaignId", 0, "@PanelistId", 0)));

            // An unmatched @SessionId makes the web API save return -1; without a session id the
            // same row saves and returns 1.
            Assert.Equal(-1, manager.PanelistProfileDataSaveWebAPI(new List<PanelistProfilingData> { row(q2, "chess") }, Params("@PanelistId", p.Panelist, "@SessionId", "none")));
            Assert.Equal(1, manager.PanelistProfileDataSaveWebAPI(new List<PanelistProfilingData> { row(q2, "chess") }, Params("@PanelistId", p.Panelist)));
            Assert.Contains(q2 + "=chess", Answers(p.Panelist));
        }

        /// <summary>
        /// A second registration with the same e-mail reuses the panelist, a new campaign gets a
        /// new link, and registering again for the first campaign returns its existing link.
        /// </summary>
        [Fact]
        public void RegistrationCreatesThePanelistAndTheirCampaignLink()
        {
            int market = Panel.Market();
            int question = Panel.Question("Age");
            int first = Panel.Campaign(market), second = Panel.Campaign(market);
            string email = Panel.NewEmail();
            // Register returns both the panelist id and the id of the panelist's link to the
            // campaign; the answer passed here is stored with the registration.
            var ids = Register(email, first, "pw", Panel.Answer(question, "41"));
            Assert.True(ids.Panelist > 0 && ids.PanelistCampaign > 0);
            PanelistCampaign link = new PanelistCampaignManager().PanelistCampaignGet(Params("PanelistId", ids.Panelist)).Single();
            Assert.Equal(ids.PanelistCampaign, link.ID);
            Assert.Equal(first, link.CampaignId);
            Assert.Equal(new[] { question + "=41" }, Answers(ids.Panelist));
            // A panelist registered but not yet activated verifies as 1.
            Assert.Equal(1, new PanelistManager().PanelistEmailVerify(email));

            var again = Register(email, second, "other");
            Assert.Equal(ids.Panelist, again.Panelist);
            Assert.NotEqual(ids.PanelistCampaign, again.PanelistCampaign);
            Assert.Equal(ids.PanelistCampaign, Register(email, first).PanelistCampaign);
        }

        /// <summary>
        /// App and web API registrations return a MobileAPIRegistration carrying the new ids
        /// together with settings of the campaign's market.
        /// </summary>
        [Fact]
        public void AppAndWebApiRegistrationsAnswerTheCampaignAndMarket()
        {
            // A campaign of market 2 with quality follow-up switched on, which the app response
            // reports through ISQualityFollup.
            int campaign = Panel.Campaign(2, 0, true);
            int question = Panel.Question("Income");
            PanelistProfilingDataManager manager = new PanelistProfilingDataManager();

            MobileAPIRegistration app = manager.RegisterPanelistThroughMobileApp(new List<PanelistProfilingData> { Panel.Answer(question, "3") },
                Params("@EmailId", Panel.NewEmail(), "@Password", "pw", "@FirstName", "Ravi", "@CampaignId", campaign, "@DeviceId", "dev-" + Guid.NewGuid()));
            Assert.True(app.Panalist.ID > 0);
            Assert.True(app.ISQualityFollup);
            Assert.Equal(1, app.LanguageId);
            Assert.Equal(new[] { question + "=3" }, Answers(app.Panalist.ID));

            // An empty answer list is accepted; the response carries dialling code, country code,
            // policy link and phone length of the market.
            MobileAPIRegistration api = manager.RegisterPanelistWebAPI(new List<PanelistProfilingData>(), Params("@EmailId", Panel.NewEmail(), "@CampaignId", campaign));
            Assert.True(api.PanelistCampaignID > 0);
            Assert.Equal("+91", api.ISDCode);
            Assert.Equal("IN", api.CountryCode);
            Assert.Equal("http://127.0.0.1:8080/PrivacyPolicy.aspx", api.PPLink);
            Assert.Equal(10, api.MobileNumberMaxLength);

            var answer = Panel.Answer(question, "4");
            answer.Comments = "about right";
            // Both values of the trailing isNew flag must store the answer's Comments; these calls
            // pass no campaign id and use @Email with a country code instead of @EmailId.
            foreach (bool isNew in new[] { true, false })
            {
                MobileAPIRegistration withComments = manager.RegisterPanelistWebAPI(new List<PanelistProfilingData> { answer },
                    Params("@Email", Panel.NewEmail(), "@CountryCode", "IN", "@AppDeviceTypeID", "2", "@AppDeviceID", "ios-1"), isNew);
                Assert.Equal("about right", manager.PanelistProfileGet(Params("PanelistId", withComments.Panalist.ID)).Single().Comments);
                Assert.Equal("IN", withComments.CountryCode);
            }
        }

        /// <summary>
        /// Co-registration and site-form registrations take plain arguments rather than parameter
        /// lists; stored columns are checked with direct SQL.
        /// </summary>
        [Fact]
        public void CoRegistrationAndSiteFormsRegister()
        {
            int market = Panel.Market();
            int campaign = Panel.Campaign(market);
            PanelistProfilingDataManager manager = new PanelistProfilingDataManager();
            string email = Panel.NewEmail();

            // The birth date is given day first, and the summary read by e-mail with panelist id 0
            // shows 15 August 1990.
            MobileAPIRegistration co = manager.RegisterPanelistThroughCoRegistration("Anil", "Kumar", email, "15/08/1990", "M", "Pune", campaign);
            Assert.True(co.PanelistCampaignID > 0);
            Assert.Equal(new DateTime(1990, 8, 15), new PanelistSummaryReportManager().PanelistSummaryGet(0, email).DateOfBirth);
            // The sub id lands on the panelist's campaign link and reads back as text.
            Assert.True(manager.saveSubidforCoregistration(co.Panalist.ID, 77));
            Assert.Equal("77", Sql("SELECT SubId FROM PanelistCampaign WHERE ID = " + co.PanelistCampaignID));

            // This variant takes an ISO date and a car flag of 1, which reads back from HaveCar as
            // True.
            MobileAPIRegistration car = manager.RegisterPanelistThroughCoRegistrationwithcar("Anil", "K", Panel.NewEmail(), "1990-08-15", "M", "Pune", campaign, 1);
            Assert.Equal("True", Sql("SELECT HaveCar FROM Panelist WHERE ID = " + car.Panalist.ID));

            string site = Panel.NewEmail();
            // With an empty city and postal code 400001, the city comes from the code lookup; the
            // last argument is written to the link's HistoryId.
            MobileAPIRegistration form = manager.RegisterPanelist("Lata", "M", site, "01-02-1985", "F", campaign, "", "400001", 12);
            Assert.Equal("Mumbai", Sql("SELECT City FROM Panelist WHERE ID = " + form.Panalist.ID));
            Assert.Equal("12", Sql("SELECT HistoryId FROM PanelistCampaign WHERE ID = " + form.PanelistCampaignID));

            // Here the city is given and the postal code is empty, so the given city is stored;
            // the bool true shows as 1 in the concatenation.
            MobileAPIRegistration withCar = manager.RegisterPanelistwithcar("Lata", "M", Panel.NewEmail(), "1985-02-01", "F", campaign, "Delhi", "", 0, true);
            Assert.Equal("Delhi|1", Sql("SELECT CONCAT(City, '|', HaveCar) FROM Panelist WHERE ID = " + withCar.Panalist.ID));
        }

        /// <summary>
        /// A new address validates with Status true and a fixed message; a registered one gives
        /// false with its own message.
        /// </summary>
        [Fact]
        public void AppUserValidationAnswersStatusAndMessage()
        {
            var known = Panel.Active();
            PanelistProfilingDataManager manager = new PanelistProfilingDataManager();
            WSBaseEntity unknown = manager.ValidateUserforMobileApp(Panel.NewEmail(), "fresh-device");
            Assert.True(unknown.Status);
            Assert.Equal("Valid user", unknown.Message);
            WSBaseEntity taken = manager.ValidateUserforMobileApp(known.Email, "fresh-device");
            Assert.False(taken.Status);
            Assert.Equal("This e-mail address is already registered.", taken.Message);

            // The web API variant also returns the phone length and the city list for the country
            // code.
            WebAPIIsValidUser api = manager.ValidateUserWebAPI(Panel.NewEmail(), "", "IN");
            Assert.True(api.Status);
            Assert.Equal(10, api.MobileNumberMaxLength);
            Assert.Contains("Mumbai", api.CityList.Select(c => c.CityName));
            Assert.False(manager.ValidateUserWebAPI(known.Email, "", "IN").Status);
            // An unknown postal code yields an empty string rather than null.
            Assert.Equal("Mumbai", manager.CityByZipget(400001));
            Assert.Equal("", manager.CityByZipget(1));
        }
    }
}
