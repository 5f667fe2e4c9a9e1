using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Entity.PSWebService;
using PMSBL.Manager;
using PMSDAL;
using Xunit;

namespace PMSBL.Tests
{
    /// <summary>
    /// Rows for the panelist tests. Panelists are registered and activated through the managers; rows of
    /// tables other areas' managers write (campaigns, markets, projects, survey invitations, questions, the
    /// catalogue) are put in with plain SQL batches.
    /// </summary>
    static class Panel
    {
        public static string NewEmail() => "p" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.com";

        public static int Insert(string sql) => new SqlHelper().ExecuteScalar(new SqlCommand(sql + "; SELECT LAST_INSERT_ID();")).ToIntSafe();

        public static string Scalar(string sql) => new SqlHelper().ExecuteScalar(new SqlCommand(sql));

        /// <summary>A market of a new country with the given code, links and thresholds.</summary>
        public static int Market(string countryCode = "IN", int threshold = 0, int joiningPoints = 0)
        {
            int country = Insert("INSERT INTO Country (CountryName, CountryCode, ISDCode, MobileNumberMaxLength) VALUES ('Country " + countryCode + "', '" + countryCode + "', '+91', 10)");
            int language = Insert("INSERT INTO Language (LanguageName, LanguageCulture) VALUES ('English', 'en-IN')");
            return Insert("INSERT INTO Market (MarketName, CountryId, LanguageId, HelpDeskEmailId, IncentiveThreshold, JoiningPoints, TandCLink, PPLink, FBLink) VALUES ('Market "
                + country + "', " + country + ", " + language + ", 'help" + country + "@pms.local', " + threshold + ", " + joiningPoints + ", 'http://t/c', 'http://p/p', 'http://f/b')");
        }

        public static int Campaign(int market, int points = 0, bool qualityFollowup = false, params int[] questions)
        {
            int campaign = Insert("INSERT INTO Campaign (CampaignName, MarketId, LanguageId, IsQualityFollowup, Points, PixelCode, TotalBudget, Cpa, CampaignURL, CampaignStatusId) "
                + "SELECT 'Campaign <" + market + ">', m.ID, m.LanguageId, " + (qualityFollowup ? 1 : 0) + ", " + points + ", '<img src=x>', 100, 2, 'http://site/c', 1 FROM Market m WHERE m.ID = " + market);
            foreach (int q in questions)
                Insert("INSERT INTO CampaignQuestionnaire (CampaignId, QuestionId) VALUES (" + campaign + ", " + q + ")");
            return campaign;
        }

        public static int Question(string name) => Insert("INSERT INTO Question (QuestionName, QuestionText) VALUES ('" + name + "', 'What is your " + name + "?')");

        public static PanelistProfilingData Answer(int question, string answer) => new PanelistProfilingData { QuestionId = (short)question, Answer = answer };

        /// <summary>Registers through the web form; returns the panelist id and the panelist campaign id.</summary>
        public static (int Panelist, int PanelistCampaign) Register(string email, int campaign, string password = "secret", params PanelistProfilingData[] answers)
        {
            var result = new PanelistProfilingDataManager().PanelistCampaignSave(answers.ToList(), new List<KeyValuePair<string, object>> {
                new KeyValuePair<string, object>("@Email", email), new KeyValuePair<string, object>("@Password", password),
                new KeyValuePair<string, object>("@FirstName", "Asha"), new KeyValuePair<string, object>("@LastName", "Rao"),
                new KeyValuePair<string, object>("@CampaignId", campaign), new KeyValuePair<string, object>("@IP", "10.0.0.1") });
            return (result.Single(r => r.Key == "PanelistId").Value.ToIntSafe(), result.Single(r => r.Key == "PanelistCampaignId").Value.ToIntSafe());
        }

        /// <summary>A registered and activated panelist of a new market and campaign.</summary>
        public static (int Panelist, int PanelistCampaign, string Email) Active(string password = "secret", int market = 0)
        {
            string email = NewEmail();
            var ids = Register(email, Campaign(market == 0 ? Market() : market), password);
            new PanelistManager().PanelistActivate(ids.PanelistCampaign.ToString(), "1", "1");
            return (ids.Panelist, ids.PanelistCampaign, email);
        }

        public static PanelistSession Session(string device = null) => new PanelistSession { PSessionId = Guid.NewGuid().ToString("N"), IP = "10.1.1.1", DeviceId = device };
    }

    public class PanelistsTests
    {
        [Fact]
        public void LoginChecksTheAccountAndRecordsTheSession()
        {
            string email = Panel.NewEmail();
            var ids = Panel.Register(email, Panel.Campaign(Panel.Market()), EncryptDecryptManager.Encrypt("Pa55word", true));
            PanelistManager manager = new PanelistManager();
            Assert.StartsWith("Your account is not activated", manager.PanelistValidate(email, EncryptDecryptManager.Encrypt("Pa55word", true), Panel.Session()).ErrorMessage);

            manager.PanelistActivate(ids.PanelistCampaign.ToString(), "1", "1");
            PanelistSession session = Panel.Session();
            Panelist panelist = manager.PanelistValidate(email, EncryptDecryptManager.Encrypt("Pa55word", true), session);
            Assert.Equal(ids.Panelist, panelist.ID);
            Assert.Null(panelist.ErrorMessage);
            Assert.Equal(1, manager.CheckPanelistSessionID(ids.Panelist.ToString(), session.PSessionId));
            Assert.Equal(0, manager.CheckPanelistSessionID(ids.Panelist.ToString(), "other"));
            Assert.Equal("10.1.1.1", new PanelistSessionManager().PanelistSessionGet(new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("PSessionId", session.PSessionId) }).Single().IP);

            Assert.Equal("Invalid email address or password.", manager.PanelistValidate(email, "wrong", Panel.Session()).ErrorMessage);
            Assert.Equal("Invalid email address or password.", manager.PanelistValidate(Panel.NewEmail(), "secret", Panel.Session()).ErrorMessage);
            Assert.Equal(ids.Panelist, manager.PanelistValidate(email, EncryptDecryptManager.Encrypt("Pa55word", true), Panel.Session(), null, null).ID);
        }

        [Fact]
        public void RussiaXmlAndSocialLogins()
        {
            var p = Panel.Active("ru-pass");
            PanelistManager manager = new PanelistManager();
            Assert.Equal(p.Panelist, manager.PanelistValidateRussia(p.Email, "ru-pass", Panel.Session()).ID);
            Assert.Equal("Invalid email address or password.", manager.PanelistValidateRussia(p.Email, "x", Panel.Session()).ErrorMessage);
            Assert.Equal(p.Panelist, manager.PanelistValidateRussia(Panel.Session("dev-1"), null, null, p.Email, "ru-pass").ID);
            Assert.Equal(p.Panelist, manager.PanelistValidateXmlString(p.Email, "ru-pass", "device-9").Rows[0]["ID"].ToIntSafe());

            string twitter = "tw" + p.Panelist, facebook = "fb" + p.Panelist;
            Assert.NotNull(manager.PanelistValidate(Panel.Session(), twitter, null, Panel.NewEmail()).ErrorMessage);
            Assert.Equal(p.Panelist, manager.PanelistValidate(Panel.Session(), twitter, null, p.Email).ID);
            Assert.Equal(p.Panelist, manager.PanelistValidate(Panel.Session(), twitter).ID);
            Assert.Equal(p.Panelist, manager.PanelistValidate(p.Email, null, Panel.Session(), null, facebook).ID);
            Assert.Equal(p.Panelist, manager.PanelistValidate(Panel.Session(), null, facebook).ID);

            WebAPIPanelistLogin settings = null;
            Panelist social = new PanelistManager().PanelistValidateSocialMediaLogin(Panel.Session("dev-2"), ref settings, "g-" + p.Panelist, "2", p.Email);
            Assert.Equal(p.Panelist, social.ID);
            Assert.Equal("+91", settings.ISDCode);
            Assert.Equal(p.Panelist, new PanelistManager().PanelistValidateSocialMediaLogin(Panel.Session("dev-2"), ref settings, "g-" + p.Panelist, "2").ID);
            Assert.NotNull(new PanelistManager().PanelistValidateSocialMediaLogin(Panel.Session("dev-2"), ref settings, "g-" + p.Panelist, "3").ErrorMessage);
        }

        [Fact]
        public void AppLoginsGiveTheMarketSettingsAndKeepTheDevice()
        {
            var p = Panel.Active("app-pass");
            PanelistManager manager = new PanelistManager();
            WebAPIPanelistLogin settings = null;
            Assert.Equal(p.Panelist, manager.PanelistValidateforWebAPI(p.Email, "app-pass", Panel.Session("d1"), 2, "app-device-1", ref settings).ID);
            Assert.Equal("IN", settings.CountryCode);
            Assert.Equal(10, settings.MobileNumberMaxLength);
            Assert.Equal("http://t/c", settings.TandCLink);
            settings = null;
            Assert.Equal("Invalid email address or password.", manager.PanelistValidateforWebAPI(p.Email, "no", Panel.Session("d1"), 2, "x", ref settings).ErrorMessage);
            Assert.Null(settings);

            Assert.Equal(p.Panelist, manager.PanelistValidateforMobileandDeskTopAPP(p.Email, "app-pass", Panel.Session(), 1, "app-device-2").ID);
            manager.PanlistSurveyGetWebAPI(p.Panelist, "1", "notify-" + p.Panelist);
            PanelistTPSAppDeviceIds device = new PanelistTPSAPPDeviceManager().GetPanelistNotificationIds("0," + p.Panelist).Single();
            Assert.Equal("app-device-2", device.AppDeviceID);
            Assert.Equal("notify-" + p.Panelist, device.NotificationID);
        }
    }
}
