/*
 * Defines two classes. Panel holds helpers that create markets, campaigns, questions, answers,
 * sessions and activated panelists through the managers and TestData. PanelistsTests drives
 * PanelistManager through login, profile saving, activation and points, unsubscription, e-mail and
 * mobile checks, dashboards, batch and archive jobs, and social and app logins. Each test makes
 * its own rows under unique e-mail addresses and reads them back by the ids it created. Where no
 * manager exposes a value, the tests read or change it with direct SQL, and several depend on
 * reference rows of market 2.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Entity.PSWebService;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    /// <summary>Rows for the panelist tests, through the managers (TestData).</summary>
    static class Panel
    {
        /// <summary>
        /// Twelve hex digits of a new Guid keep addresses distinct across tests and runs, so a
        /// registration does not land on an earlier panelist.
        /// </summary>
        public static string NewEmail() => "p" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.com";

        /// <summary>A new market of India (country 2 of db/data.sql) with the given threshold and joining points.</summary>
        public static int Market(int threshold = 0, int joiningPoints = 0) => NewMarket(2, threshold, joiningPoints).ID;

        /// <summary>A recruitment campaign of the market (CampaignManager) worth the points, 50 leads at 2 a lead, with its link and questions.</summary>
        public static int Campaign(int market, int points = 0, bool qualityFollowup = false, params int[] questions)
        {
            // The angle brackets in the name come back escaped from GetCampaignXml in the
            // dashboard test; each question id becomes an active CampaignQuestionnaire row, in the
            // order given.
            Campaign campaign = new CampaignManager().Save(new Campaign { CampaignName = "Campaign <" + market + ">", MarketId = market, CampaignTypeId = 1,
                Points = points, QualityFollowUp = qualityFollowup, LeadsRequired = 50, Cpa = 2, CampaignUrl = "http://site/c", IsActive = true,
                CampaignQuestionnaire = questions.Select(q => new CampaignQuestionnaire { QuestionId = q, IsActive = true }).ToList() });
            // Fails the calling test at once if the save produced no id.
            Assert.True(campaign.ID > 0);
            return campaign.ID;
        }

        /// <summary>
        /// With choices the question is created with type 8, without them with type 1; the choices
        /// pass through unchanged.
        /// </summary>
        public static int Question(string name, params string[] choices) => NewQuestion(name, choices.Length > 0 ? 8 : 1, 1, choices);

        /// <summary>
        /// PanelistId is left at its default; the cast matches the short QuestionId.
        /// </summary>
        public static PanelistProfilingData Answer(int question, string answer) => new PanelistProfilingData { QuestionId = (short)question, Answer = answer };

        /// <summary>A registered and activated panelist of a new campaign of the market (India, market 2 of db/data.sql, unless given).</summary>
        public static (int Panelist, int PanelistCampaign, string Email) Active(string password = "secret", int market = 0)
        {
            string email = NewEmail();
            // A market of 0 falls back to market 2, and a fresh campaign is created either way.
            var ids = Register(email, Campaign(market == 0 ? 2 : market), password);
            // Activation takes the link id as a string; until it runs, login reports the account
            // as not activated.
            new PanelistManager().PanelistActivate(ids.PanelistCampaign.ToString(), "1", "1");
            return (ids.Panelist, ids.PanelistCampaign, email);
        }

        /// <summary>
        /// Each session gets a new id and a fixed IP, which the login test reads back; DeviceId
        /// stays null unless given.
        /// </summary>
        public static PanelistSession Session(string device = null) => new PanelistSession { PSessionId = Guid.NewGuid().ToString("N"), IP = "10.1.1.1", DeviceId = device };
    }

    public class PanelistsTests
    {
        /// <summary>
        /// Covers the not-activated, successful and failed login paths, and the session record a
        /// successful login leaves behind.
        /// </summary>
        [Fact]
        public void LoginChecksTheAccountAndRecordsTheSession()
        {
            string email = Panel.NewEmail();
            // The password is registered already encrypted, and login is given the same encrypted
            // value.
            var ids = Register(email, Panel.Campaign(2), EncryptDecryptManager.Encrypt("Pa55word", true));
            PanelistManager manager = new PanelistManager();
            Assert.StartsWith("Your account is not activated", manager.PanelistValidate(email, EncryptDecryptManager.Encrypt("Pa55word", true), Panel.Session()).ErrorMessage);

            manager.PanelistActivate(ids.PanelistCampaign.ToString(), "1", "1");
            PanelistSession session = Panel.Session();
            // A successful login returns the panelist with no ErrorMessage and records the
            // session; CheckPanelistSessionID then gives 1 for that session id and 0 for another.
            Panelist panelist = manager.PanelistValidate(email, EncryptDecryptManager.Encrypt("Pa55word", true), session);
            Assert.Equal(ids.Panelist, panelist.ID);
            Assert.Null(panelist.ErrorMessage);
            Assert.Equal(1, manager.CheckPanelistSessionID(ids.Panelist.ToString(), session.PSessionId));
            Assert.Equal(0, manager.CheckPanelistSessionID(ids.Panelist.ToString(), "other"));
            Assert.Equal("10.1.1.1", new PanelistSessionManager().PanelistSessionGet(Filter("PSessionId", session.PSessionId)).Single().IP);

            // A wrong password and an unknown address give the same message.
            Assert.Equal("Invalid email address or password.", manager.PanelistValidate(email, "wrong", Panel.Session()).ErrorMessage);
            Assert.Equal("Invalid email address or password.", manager.PanelistValidate(Panel.NewEmail(), "secret", Panel.Session()).ErrorMessage);
            // The overload with two more null arguments logs in the same way.
            Assert.Equal(ids.Panelist, manager.PanelistValidate(email, EncryptDecryptManager.Encrypt("Pa55word", true), Panel.Session(), null, null).ID);
        }

        [Fact]
        public void PanelistIsReadAndSavedWithTheirProfileAnswers()
        {
            int q1 = Panel.Question("Age"), q2 = Panel.Question("Pets");
            string email = Panel.NewEmail();
            // Registered with campaign id 0 and one answer, which PanelistGet returns inside the
            // panelist.
            int id = Register(email, 0, "pw", Panel.Answer(q1, "34")).Panelist;
            PanelistManager manager = new PanelistManager();

            Panelist panelist = manager.PanelistGet(Filter("ID", id)).Single();
            Assert.Equal("34", panelist.PanelistProfilingData.Single().Answer);
            // With the second argument true, PanelistGet leaves PanelistProfilingData null.
            Assert.Null(new PanelistManager().PanelistGet(Filter("ID", id), true).Single().PanelistProfilingData);
            Assert.Equal(id, manager.PanelistGetByIdPassword(email, "pw").Single().ID);
            // A wrong password yields null, not an empty list.
            Assert.Null(manager.PanelistGetByIdPassword(email, "other"));

            // The loaded answer is edited and a new one appended, and SavePanelist stores both
            // changes in one call.
            panelist.PanelistProfilingData[0].Answer = "35";
            panelist.PanelistProfilingData.Add(new PanelistProfilingData { PanelistId = id, QuestionId = (short)q2, Answer = "Cat" });
            panelist.ReasonForUnsubscription = "kept";
            Assert.True(manager.SavePanelist(panelist));
            // Saving only an id and IsActive flips the flag, yet the returned panelist still has
            // the reason and both answers, so unset fields are not cleared.
            Panelist saved = manager.PanelistSave(new Panelist { ID = id, IsActive = false });
            Assert.Equal(id, saved.ID);
            Assert.False(saved.IsActive);
            Assert.Equal("kept", saved.ReasonForUnsubscription);
            Assert.Equal(new[] { "35", "Cat" }, saved.PanelistProfilingData.Select(a => a.Answer));
            // Without an id PanelistSave inserts, and the new id is higher than the earlier one.
            Assert.True(new PanelistManager().PanelistSave(new Panelist { IsActive = true }).ID > id);
        }

        [Fact]
        public void ChangedPasswordIsTheOneThatLogsIn()
        {
            var p = Panel.Active("old");
            PanelistManager manager = new PanelistManager();
            // ChangePassword returns a table whose first row holds the panelist's Email;
            // afterwards the old password fails and the new one logs in.
            Assert.Equal(p.Email, manager.ChangePassword("new", p.Panelist.ToString()).Rows[0]["Email"]);
            Assert.NotNull(manager.PanelistValidate(p.Email, "old", Panel.Session()).ErrorMessage);
            Assert.Equal(p.Panelist, manager.PanelistValidate(p.Email, "new", Panel.Session()).ID);
        }

        [Fact]
        public void ActivationAwardsPointsOnceAndQualityFollowupReportsTheCampaign()
        {
            // The market gives 50 joining points and the campaign 20, so the first activation
            // awards 50 + 20 = 70.
            int market = Panel.Market(joiningPoints: 50);
            int campaign = Panel.Campaign(market, 20, true);
            var ids = Register(Panel.NewEmail(), campaign);
            PanelistManager manager = new PanelistManager();

            var first = manager.PanelistActivate(ids.PanelistCampaign.ToString(), "1", "1").Single();
            Assert.Equal(ids.Panelist, first.Key.ID);
            Assert.Equal(70, first.Value.Points);
            Assert.Equal(campaign, first.Value.CampaignID);
            // A second activation still names the panelist but returns no Point, so points are
            // awarded once.
            var again = manager.PanelistActivate(ids.PanelistCampaign.ToString(), "1", "1").Single();
            Assert.Equal(ids.Panelist, again.Key.ID);
            Assert.Null(again.Value);

            // The check reports the campaign's 20 points, and BudgetUtilization of 2 matches the
            // Cpa of 2 that Panel.Campaign sets.
            var check = manager.CheckQualityFollowup(ids.PanelistCampaign).Single();
            Assert.Equal(ids.Panelist, check.Key.ID);
            Point point = check.Value;
            Assert.True(point.QualityFollowup && point.IsVerified);
            Assert.Equal(20, point.Points);
            Assert.Equal(ids.Panelist.ToString(), point.PanelistID);
            Assert.Equal(campaign, point.CampaignID);
            Assert.Equal(2m, point.BudgetUtilization);
            Assert.False(point.AlreadySentMail);
            // The first check returns AlreadySentMail false and the second true, so each check
            // leaves a record behind.
            Assert.True(manager.CheckQualityFollowup(ids.PanelistCampaign).Single().Value.AlreadySentMail);

            // A 0-point campaign of the same market, activated with other arguments, yields only
            // the 50 joining points.
            var single = Register(Panel.NewEmail(), Panel.Campaign(market));
            Assert.Equal(50, manager.PanelistActivate(single.PanelistCampaign.ToString(), "2", "0").Single().Value.Points);
            // Link id 0 yields a single entry with a null key.
            Assert.Null(manager.PanelistActivate("0", "1", "1").Single().Key);
        }

        [Fact]
        public void UnsubscribedPanelistsCannotLogIn()
        {
            PanelistManager manager = new PanelistManager();
            var a = Panel.Active();
            // The unsubscribe save returns the panelist id, and login afterwards reports the
            // account as unsubscribed.
            Assert.Equal(a.Panelist, manager.PanelistUnsubscribeSave(new Panelist { ID = a.Panelist, ReasonForUnsubscription = "too many mails" }));
            Assert.Equal("Your account has been unsubscribed.", manager.PanelistValidate(a.Email, "secret", Panel.Session()).ErrorMessage);
            Assert.True(manager.Panelistunsubscribereasonssave(a.Panelist, 2, "too many mails"));

            var b = Panel.Active();
            // Unsubscribing from an invitation finds the panelist by the invitation's unique id,
            // with panelist id 0, and stores the given reason.
            string unique = Invite(NewProject().ProjectSample[0], b.Panelist);
            Assert.True(manager.PanelistUnsubscribe(0, "from the invitation", unique));
            Assert.Equal("from the invitation", manager.PanelistGet(Filter("ID", b.Panelist)).Single().ReasonForUnsubscription);

            var c = Panel.Active();
            Assert.True(manager.PanelistUnsubscribenew(c.Panelist, "no time"));
            // After PanelistUnsubscribenew the address verifies as 3.
            Assert.Equal(3, new PanelistManager().PanelistEmailVerify(c.Email));
        }

        [Fact]
        public void EmailMobileAndOtpChecks()
        {
            PanelistManager manager = new PanelistManager();
            var p = Panel.Active();
            // PanelistEmailVerify codes across these tests: 0 unknown, 1 registered but not
            // activated, 2 activated, 3 unsubscribed, 4 after a status update to 4.
            Assert.Equal(2, manager.PanelistEmailVerify(p.Email));
            Assert.Equal(0, manager.PanelistEmailVerify(Panel.NewEmail()));

            DataTable found = manager.getPanelistbyEmail(p.Email);
            // The OTP comes back from getPanelistbyEmail as six characters.
            string otp = found.Rows[0]["OTP"].ToString();
            Assert.Equal(6, otp.Length);
            // The wrong code is picked to differ from the real one; a rejected code gives Status
            // 0.
            Assert.Equal(0, manager.verifyOtp(p.Email, otp == "000000" ? "111111" : "000000").Rows[0]["Status"].ToIntSafe());
            // The right code returns the panelist id; using it a second time gives Status 0.
            Assert.Equal(p.Panelist, manager.verifyOtp(p.Email, otp).Rows[0]["PanelistId"].ToIntSafe());
            Assert.Equal(0, manager.verifyOtp(p.Email, otp).Rows[0]["Status"].ToIntSafe());
            Assert.Equal(0, manager.getPanelistbyEmail(Panel.NewEmail()).Rows.Count);

            // Random.Next excludes its upper bound, so nine digits after the leading 9 make a
            // ten-digit number that differs from run to run.
            string mobile = "9" + new Random().Next(100000000, 999999999);
            bool verified;
            // Before any number is saved, GetIdForMobile returns an empty string; after SaveMobile
            // with true it returns a value and reports the number as verified.
            Assert.Equal("", manager.GetIdForMobile(p.Panelist, out verified));
            Assert.True(manager.SaveMobile(mobile, true, p.Panelist.ToString()));
            Assert.NotEqual("", manager.GetIdForMobile(p.Panelist, out verified));
            Assert.True(verified);
            Assert.True(manager.savetrackingmobileverification(p.Panelist.ToString(), 1234, 1));
            Assert.Equal(1, manager.PanelistmobileVerify(mobile));

            var other = Panel.Active();
            // A number counts as a duplicate only for a panelist other than its owner.
            Assert.Equal(1, manager.CheckDuplicateNo(mobile, other.Panelist));
            Assert.Equal(0, manager.CheckDuplicateNo(mobile, p.Panelist));
            string error = null;
            // MobileVerification answers "0" with the duplicate message for a taken number, and
            // "1" with an empty error for a free one.
            Assert.Equal("0", manager.MobileVerification(other.Panelist, mobile, ref error));
            Assert.Equal("This mobile number is already registered with another account.", error);
            // SaveMobileforMobileApp returns true even though it reports the number as already
            // registered through error.
            Assert.True(manager.SaveMobileforMobileApp(other.Panelist, mobile, false, ref error));
            Assert.Equal("Mobile number already registered.", error);
            Assert.Equal("1", manager.MobileVerification(other.Panelist, mobile + "1", ref error));
            Assert.Equal("", error);
            // The other panelist's number was saved by MobileVerification but is not verified.
            manager.GetIdForMobile(other.Panelist, out verified);
            Assert.False(verified);
        }

        [Fact]
        public void DashboardListsSurveysProfilersRewardsAndHelpDesk()
        {
            int market = Panel.Market();
            int q1 = Panel.Question("Car"), q2 = Panel.Question("Bike");
            int campaign = Panel.Campaign(market, 5, false, q1, q2);
            var ids = Register(Panel.NewEmail(), campaign, "pw", Panel.Answer(q1, "yes"));
            PanelistManager manager = new PanelistManager();
            manager.PanelistActivate(ids.PanelistCampaign.ToString(), "1", "1");
            // Two samples worth 40 points: the first is drawn for the panelist and the second
            // invited with 3; a third invitation comes from a project created with status 3.
            Project project = NewProject(samples: 2, points: 40);
            DataRow invite = Draw(project.ProjectSample[0], ids.Panelist)[0];
            Invite(project.ProjectSample[1], ids.Panelist, 3);
            Invite(NewProject(points: 10, status: 3).ProjectSample[0], ids.Panelist);

            // Only the drawn invitation is available, and its survey link is the drawn row's
            // PanelStationUrl.
            Assert.Equal(invite["PanelStationUrl"], manager.PanlistAvailableSurveyGet(ids.Panelist).Rows.Cast<DataRow>().Single()["SurveyLink"]);
            // All three invitations are listed, in creation order, with the second one reported as
            // completed.
            Assert.Equal(new[] { "Invited", "Completed", "Invited" }, manager.InvitePanelistForSurveyGet(ids.Panelist).Rows.Cast<DataRow>().Select(r => r["SurveyStatus"].ToString()));
            Assert.Equal(40, manager.PanlistAvailableSurveyGet(ids.Panelist).Rows[0]["Points"].ToIntSafe());
            DataTable both = manager.PanlistAvailableSurveyandProfilerGet(ids.Panelist);
            Assert.Equal(invite["PanelStationUrl"], both.Rows[0]["SurveyLink"]);
            // The second row is a profiler link: the campaign URL, then an encrypted query holding
            // the link id and a suffix.
            Assert.Equal("http://site/c/Campaign/" + PMSLIB.EncryptedQueryString.Encrypt("?ID=" + ids.PanelistCampaign + "_3"), both.Rows[1]["SurveyLink"]);
            int overall = 0;
            // One of the campaign's two questions is answered, so completion is 1 of 2 = 50
            // percent, both for the link and overall.
            var ratio = manager.GetCampaignInfoByPanelist(ids.Panelist.ToString(), ref overall).Single();
            Assert.Equal(ids.PanelistCampaign, ratio.PanelistCampaignId);
            Assert.Equal("50", ratio.PercentageOfComplete);
            Assert.Equal(50, overall);
            Assert.Equal(project.ProjectName, manager.PanlistSurveyGetWebAPI(ids.Panelist, "1", "").Rows[0]["SurveyTitle"]);

            // One voucher goes to the test's market and one to market 2; only the first is listed
            // for this panelist.
            foreach (int m in new[] { market, 2 }) new PSCatalogueManager().SavePSCatalog(new PSCatalog { ItemName = "Voucher " + m, Points = 100, MarketId = m, IsActive = true });
            Assert.Equal("Voucher " + market, manager.GetPanelistGeneralRewards(ids.Panelist.ToString()).Rows.Cast<DataRow>().Single()["PartnerName"]);
            // Built from the campaign: its escaped name, its market and one Question element for
            // each attached question.
            Assert.Equal("<Campaign ID=\"" + campaign + "\" Name=\"Campaign &lt;" + market + "&gt;\" MarketId=\"" + market + "\"><Question ID=\"" + q1 + "\" /><Question ID=\""
                + q2 + "\" /></Campaign>", manager.GetCampaignXml(campaign));
            // Once an XML is saved for the campaign, GetCampaignXml returns that saved text
            // instead.
            Assert.True(new CampaignManager().CampaignXMLSave(campaign, "<Campaign/>", 0).Key);
            Assert.Equal("<Campaign/>", manager.GetCampaignXml(campaign));

            string helpDesk = null, error = null;
            // The first table holds the panelist, and the help-desk address and an empty error
            // come back through the ref arguments; panelist 0 sets a not-found error.
            Assert.Equal(ids.Panelist, manager.GetHelpdeskMailForContactUs(ids.Panelist, ref helpDesk, ref error).Tables[0].Rows[0]["ID"].ToIntSafe());
            Assert.Equal("help@pms.local", helpDesk);
            Assert.Equal("", error);
            manager.GetHelpdeskMailForContactUs(0, ref helpDesk, ref error);
            Assert.Equal("Panelist not found.", error);
        }

        [Fact]
        public void BatchJobsUpdateRatesStatusesAndLists()
        {
            PanelistManager manager = new PanelistManager();
            var p = Panel.Active();
            // The project status is offset by the panelist id, so it differs per run and the
            // live-projects count filtered by it sees only this project.
            Project project = NewProject(samples: 2, status: 500000 + p.Panelist);
            string completed = Invite(project.ProjectSample[0], p.Panelist, 3);
            Invite(project.ProjectSample[1], p.Panelist);
            // One of the two invitations is completed, so UPDATEPANELISTDATA sets the response
            // rate to 1 of 2 = 50.
            Assert.True(manager.UPDATEPANELISTDATA());
            Assert.Equal(50m, Sql("SELECT ResponseRate FROM Panelist WHERE ID = " + p.Panelist).ToDecimalSafe());
            Assert.True(manager.Dateoflastparticipationupdate());
            // The query yields 1 when the date of last participation equals the end date of the
            // completed survey.
            Assert.Equal("1", Sql("SELECT p.DateOfLastParticipation = s.EndDate FROM Panelist p JOIN PanelistSurvey s ON s.PanelistID = p.ID WHERE s.UniqueID = @p0", completed));
            Assert.Equal(1, manager.ProjectStatusCountOnProjectList((500000 + p.Panelist).ToString(), "0").Rows[0]["LiveProjects"].ToIntSafe());

            DataTable statuses = new DataTable();
            statuses.Columns.Add("PanelistId", typeof(int));
            statuses.Columns.Add("StatusId", typeof(int));
            statuses.Rows.Add(p.Panelist, 4);
            // Each row gets one result, in input order; id 0 reports not found.
            statuses.Rows.Add(0, 2);
            Assert.Equal(new[] { "Updated", "Panelist not found" }, manager.PanelistStatusupdate(statuses).Rows.Cast<DataRow>().Select(r => r["Result"].ToString()));
            // Status 4 makes login report the account as inactive.
            Assert.Equal("Your account is inactive.", manager.PanelistValidate(p.Email, "secret", Panel.Session()).ErrorMessage);
            // The log call with status 2 returns Logged but leaves the status at 4, as the verify
            // code shows.
            statuses.Rows[0]["StatusId"] = 2;
            Assert.Equal("Logged", manager.PanelistStatusupdateLog(statuses).Rows[0]["Result"]);
            Assert.Equal(4, manager.PanelistEmailVerify(p.Email));

            int market = 2;
            Assert.Contains("Mumbai", manager.indiacityname(Panel.Campaign(market)).Rows.Cast<DataRow>().Select(r => r["CityName"].ToString()));

            int question = Panel.Question("EmploymentStatus", "Full time", "Part time");
            // The answer is stored as the id of the first choice, and the IMI details show that
            // choice's text.
            int choice = new QuestionManager().QuestionSearch(question, 0, 0, null, null).Single().AnswerChoice[0].ID;
            string email = Panel.NewEmail();
            Register(email, Panel.Campaign(market), "pw", Panel.Answer(question, choice.ToString()));
            DataRow imi = manager.GetPanelistsDetailsforIMI(email).Rows[0];
            Assert.Equal("Full time", imi["EmploymentStatus"]);
            Assert.Equal("India", imi["Country"]);

            DataTable upload = new DataTable(), columns = new DataTable();
            upload.Columns.Add("Email");
            upload.Columns.Add("FirstName");
            // The same address appears twice; only the first row is matched to the panelist, and
            // the second gets a DBNull PanelistId.
            upload.Rows.Add(email, "Asha");
            upload.Rows.Add(email, "Other");
            columns.Columns.Add("ColumnName");
            columns.Rows.Add("Email");
            columns.Rows.Add("FirstName");
            DataTable compared = manager.ComparePanelist(upload, columns);
            Assert.Equal(imi["ID"].ToIntSafe(), compared.Rows[0]["PanelistId"].ToIntSafe());
            Assert.Equal(DBNull.Value, compared.Rows[1]["PanelistId"]);

            DataTable external = new DataTable();
            foreach (string c in new[] { "Email", "FirstName", "LastName", "MobileNo", "Gender", "City" }) external.Columns.Add(c);
            external.Columns.Add("SpecialtyId", typeof(int));
            external.Columns.Add("SubSpecialtyId", typeof(int));
            // The external row is linked by e-mail to the existing panelist's id.
            external.Rows.Add(email, "Asha", "Rao", "98", "F", "Pune", 1, 2);
            Assert.True(manager.SaveExternalPanelist(external));
            Assert.Equal(imi["ID"].ToString(), Sql("SELECT PanelistId FROM ExternalPanelist WHERE Email = '" + email + "'"));
            // The first table holds specialties and the second sub-specialties, expected to number
            // five.
            DataSet specialties = manager.GetSpecialtyandSubSpecialty();
            Assert.Contains("Cardiology", specialties.Tables[0].Rows.Cast<DataRow>().Select(r => r["SpecialtyName"].ToString()));
            Assert.Equal(5, specialties.Tables[1].Rows.Count);
        }

        [Fact]
        public void DoiRemindersAndFailedOptInMailsListPendingRegistrations()
        {
            string email = Panel.NewEmail();
            var pending = Register(email, Panel.Campaign(2));
            var active = Panel.Active();
            PanelistManager manager = new PanelistManager();
            // A registered but not activated link is due a reminder; an activated one is not.
            var reminders = manager.Doireminderpanelists().Rows.Cast<DataRow>().Select(r => r["PanelistCampaignId"].ToIntSafe()).ToList();
            Assert.Contains(pending.PanelistCampaign, reminders);
            Assert.DoesNotContain(active.PanelistCampaign, reminders);

            string portal = null;
            // The portal base address comes back through the ref argument.
            DataSet data = new PanelistCampaignManager().GetDOIReminderMailsData(ref portal);
            Assert.StartsWith("http://127.0.0.1:8080", portal);
            Assert.Contains(pending.PanelistCampaign, data.Tables[0].Rows.Cast<DataRow>().Select(r => r["PanelistCampaignId"].ToIntSafe()));

            // Failed mails are recorded for both links, but only the pending one is listed as a
            // failed opt-in.
            Assert.Equal(1, new EmailManager().EmailsFailedSave(new List<EmailFailed> { new EmailFailed { ReferenceID = pending.PanelistCampaign, ToMail = email, StatusId = 102 },
                new EmailFailed { ReferenceID = active.PanelistCampaign, ToMail = active.Email, StatusId = 102 } }));
            var failed = manager.GetSOIFailedMails().Rows.Cast<DataRow>().Select(r => r["PanelistCampaignId"].ToIntSafe()).ToList();
            Assert.Contains(pending.PanelistCampaign, failed);
            Assert.DoesNotContain(active.PanelistCampaign, failed);
        }

        [Fact]
        public void ArchiveJobsMoveOldUnscreenedRows()
        {
            int hobby = Panel.Question("Hobby"), sport = Panel.Question("Sport"), campaign = Panel.Campaign(2);
            // One answer is created 200 days old and one new; only the new one survives the
            // archive run.
            var p = Register(Panel.NewEmail(), 0, "pw", new PanelistProfilingData { QuestionId = (short)hobby, Answer = "old", CreatedDate = DateTime.Now.AddDays(-200) }, Panel.Answer(sport, "new"));
            Project project = NewProject(samples: 2);
            string survey = Invite(project.ProjectSample[0], p.Panelist), kept = Invite(project.ProjectSample[1], p.Panelist, 3);
            List<int> panelist = new List<int> { p.Panelist };
            Assert.True(new ProjectSampleManager().ReminderPanelistSave(panelist, project.ID, project.ProjectSample[0].ID));
            Assert.True(new ProjectSampleManager().SendOutReminderPanelistSave(panelist, campaign, NewSendOut(campaign)));
            EmailManager mails = new EmailManager();
            // Two identical communiques, only one of which is later marked as sent.
            int unsent = mails.EmailCommuniqueSave(1, 44, 0), sent = mails.EmailCommuniqueSave(1, 44, 0);
            DataTable ids = new DataTable();
            ids.Columns.Add("PanelistID", typeof(int));
            ids.Rows.Add(p.Panelist);
            mails.EmailCommuniquePanelistSave(unsent, ids);
            mails.EmailCommuniquePanelistSave(sent, ids);
            // What no manager does: the rows age 200 days, and the communique's mail goes out.
            Sql("UPDATE PanelistSurvey SET CreatedDate = NOW() - INTERVAL 200 DAY WHERE PanelistID = @p0; UPDATE SampleReminder r JOIN SampleReminderPanelist rp ON rp.SampleReminderID = r.ID "
                + "SET r.CreatedDate = NOW() - INTERVAL 200 DAY WHERE rp.PanelistID = @p0; UPDATE SendOutReminder r SET r.CreatedDate = NOW() - INTERVAL 200 DAY WHERE r.CampaignID = @p1; "
                + "UPDATE EmailCommuniquePanelist SET CreatedDate = NOW() - INTERVAL 200 DAY, IsEmailSent = EmailCommuniqueID = @p2 WHERE PanelistID = @p0", p.Panelist, campaign, sent);

            // The SQL above ages the rows 200 days and, by assigning the comparison
            // EmailCommuniqueID = @p2, sets IsEmailSent only on rows of the sent communique.
            PanelistManager manager = new PanelistManager();
            Assert.True(manager.Panelistsurveyremindersarchive());
            Assert.True(manager.ReminderPanelistarchive());
            Assert.True(manager.PanelistSurveydataarchive());
            Assert.True(manager.Panelistemailcommuniquearchive());
            Assert.True(new PanelistProfilingDataManager().Panelistprofilingdataarchive());

            Assert.Equal("new", new PanelistProfilingDataManager().PanelistProfileGet(Filter("PanelistId", p.Panelist)).Single().Answer);
            // Each archived source table is logged once for the panelist.
            Assert.Equal("EmailCommuniquePanelist,PanelistProfilingData,PanelistSurvey,SampleReminderPanelist,SendOutReminderPanelist",
                Sql("SELECT GROUP_CONCAT(SourceTable ORDER BY SourceTable) FROM UnscreenedDataArchive WHERE PanelistId = @p0", p.Panelist));
            // Only the completed invitation stays in PanelistSurvey.
            Assert.Equal(kept, Sql("SELECT GROUP_CONCAT(UniqueID) FROM PanelistSurvey WHERE UniqueID IN (@p0, @p1)", survey, kept));
        }

        [Fact]
        public void RussiaXmlAndSocialLogins()
        {
            var p = Panel.Active("ru-pass");
            PanelistManager manager = new PanelistManager();
            Assert.Equal(p.Panelist, manager.PanelistValidateRussia(p.Email, "ru-pass", Panel.Session()).ID);
            // The password comparison is case-sensitive.
            Assert.Equal("Invalid email address or password.", manager.PanelistValidateRussia(p.Email, "RU-PASS", Panel.Session()).ErrorMessage);
            // The overload taking the session first also logs in, here with a device id.
            Assert.Equal(p.Panelist, manager.PanelistValidateRussia(Panel.Session("dev-1"), null, null, p.Email, "ru-pass").ID);
            Assert.Equal(p.Panelist, manager.PanelistValidateXmlString(p.Email, "ru-pass", "device-9").Rows[0]["ID"].ToIntSafe());

            string twitter = "tw" + p.Panelist, facebook = "fb" + p.Panelist;
            // A social id with an unknown address fails; with the panelist's address it links,
            // after which the id alone logs in.
            Assert.NotNull(manager.PanelistValidate(Panel.Session(), twitter, null, Panel.NewEmail()).ErrorMessage);
            Assert.Equal(p.Panelist, manager.PanelistValidate(Panel.Session(), twitter, null, p.Email).ID);
            Assert.Equal(p.Panelist, manager.PanelistValidate(Panel.Session(), twitter).ID);
            // The second social id links through the address passed with the session and then logs
            // in alone as well.
            Assert.Equal(p.Panelist, manager.PanelistValidate(p.Email, null, Panel.Session(), null, facebook).ID);
            Assert.Equal(p.Panelist, manager.PanelistValidate(Panel.Session(), null, facebook).ID);

            WebAPIPanelistLogin settings = null;
            // Provider argument 2 with the address links the account and fills the market settings
            // through ref; the id alone then logs in, while provider 3 fails.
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
            // On success the ref argument is filled with the market's settings; on failure it
            // stays null.
            Assert.Equal(p.Panelist, manager.PanelistValidateforWebAPI(p.Email, "app-pass", Panel.Session("d1"), 2, "app-device-1", ref settings).ID);
            Assert.Equal("IN", settings.CountryCode);
            Assert.Equal(10, settings.MobileNumberMaxLength);
            Assert.Equal("http://127.0.0.1:8080/TermsAndConditions.aspx", settings.TandCLink);
            settings = null;
            Assert.Equal("Invalid email address or password.", manager.PanelistValidateforWebAPI(p.Email, "no", Panel.Session("d1"), 2, "x", ref settings).ErrorMessage);
            Assert.Null(settings);

            // The desktop-app login stores the device id, and the survey call's third argument
            // becomes the notification id of the same record, read back through a comma-separated
            // id list.
            Assert.Equal(p.Panelist, manager.PanelistValidateforMobileandDeskTopAPP(p.Email, "app-pass", Panel.Session(), 1, "app-device-2").ID);
            manager.PanlistSurveyGetWebAPI(p.Panelist, "1", "notify-" + p.Panelist);
            PanelistTPSAppDeviceIds device = new PanelistTPSAPPDeviceManager().GetPanelistNotificationIds("0," + p.Panelist).Single();
            Assert.Equal("app-device-2", device.AppDeviceID);
            Assert.Equal("notify-" + p.Panelist, device.NotificationID);
        }
    }
}
