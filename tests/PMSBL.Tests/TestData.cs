using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using PMSBL.Entity;
using PMSBL.Manager;
using PMSDAL;
using Xunit;

namespace PMSBL.Tests
{
    /// <summary>
    /// Rows the tests make, each test its own, through the managers that save them (ids the database gives), and
    /// what the tests share: unique names, parameter lists, plain SQL for rows no manager saves, the Maildir.
    /// </summary>
    static class TestData
    {
        public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

        public static List<KeyValuePair<string, object>> Filter(string key, object value) => Params(key, value);

        public static List<KeyValuePair<string, object>> Params(params object[] pairs) =>
            Enumerable.Range(0, pairs.Length / 2).Select(i => new KeyValuePair<string, object>((string)pairs[2 * i], pairs[2 * i + 1])).ToList();

        /// <summary>SQL (values as @p0, @p1...) for what no manager saves or reads; the first cell as text.</summary>
        public static string Sql(string sql, params object[] values)
        {
            SqlCommand command = new SqlCommand(sql);
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return new SqlHelper().ExecuteScalar(command);
        }

        public static int Insert(string sql, params object[] values) => Sql(sql + "; SELECT LAST_INSERT_ID();", values).ToIntSafe();

        /// <summary>A campaign saved as the pages do (CampaignManager): basic columns with the questionnaire (the first
        /// question last), then the full save of the settings, UTM tags included (links, status and XML have their own saves).</summary>
        public static int NewCampaign(string name, int marketId, byte typeId, short leads = 0, decimal cpa = 0, params int[] questionIds)
        {
            var manager = new CampaignManager();
            int id = manager.SavePECampaign(new Campaign { CampaignName = name, CampaignDescription = "About " + name, MarketId = marketId,
                CampaignTypeId = typeId, Points = 25, IsActive = true, CreatedBy = 7,
                CampaignQuestionnaire = questionIds.Select((q, i) => new CampaignQuestionnaire { QuestionId = q, DisplayOrder = questionIds.Length - i, IsActive = true }).ToList() });
            Assert.True(id > 0);
            Campaign saved = manager.Get(id);
            saved.LeadsRequired = leads;
            saved.Cpa = cpa;
            saved.Loi = 10;
            saved.RecruitmentType = "Online";
            saved.QualityFollowUp = true;
            saved.UtmSource = "src-" + name;
            saved.UtmMedium = "email";
            saved.ModifiedBy = 8;
            Assert.Equal(id, manager.Save(saved).ID);
            return id;
        }

        /// <summary>A send-out of the campaign (SendOutPECampaignManager).</summary>
        public static int NewSendOut(int campaign) => new SendOutPECampaignManager().SendOutSave(campaign, 7, 0);

        /// <summary>The ids as a one-column table (table-valued parameters of panelists, recipients...).</summary>
        public static DataTable Ids(params int[] ids)
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            foreach (int id in ids) table.Rows.Add(id);
            return table;
        }

        /// <summary>A new market (MarketManager) of the country (starting rows: 1 United Kingdom, 2 India, 3 United States).</summary>
        public static Market NewMarket(int countryId = 1, int threshold = 0, int joiningPoints = 0, string name = null)
        {
            name = name ?? Unique("Market ");
            MarketManager markets = new MarketManager();
            Assert.True(markets.SaveMarketByID(new Market { MarketName = name, Country = new Country { ID = countryId }, HelpDeskEmailId = "help@pms.local",
                IncentiveThreshold = threshold, JoiningPoints = joiningPoints, IsActive = true }));
            return markets.MarketSearchByName(name).Where(m => m.MarketName == name).OrderBy(m => m.ID).Last();
        }

        /// <summary>Registers through the web form (PanelistProfilingDataManager); the panelist's and the panelist campaign's ids.</summary>
        public static (int Panelist, int PanelistCampaign) Register(string email, int campaign, string password = "secret", params PanelistProfilingData[] answers) =>
            Register(answers, "@Email", email, "@Password", password, "@FirstName", "Asha", "@LastName", "Rao", "@CampaignId", campaign, "@IP", "10.0.0.1");

        /// <summary>A registration (PanelistProfilingDataManager) with these answers and fields (name, value...).</summary>
        public static (int Panelist, int PanelistCampaign) Register(PanelistProfilingData[] answers, params object[] fields)
        {
            var ids = new PanelistProfilingDataManager().PanelistCampaignSave(answers.ToList(), Params(fields));
            return (ids.Single(r => r.Key == "PanelistId").Value.ToIntSafe(), ids.Single(r => r.Key == "PanelistCampaignId").Value.ToIntSafe());
        }

        /// <summary>A new panelist "firstName Tester" of the market with an address of its own, having earned the points.</summary>
        public static int NewPanelist(int marketId = 0, string firstName = "Pat", int points = 0)
        {
            int id = Register(new PanelistProfilingData[0], "@Email", Unique(firstName.ToLower()) + "@pms.local", "@FirstName", firstName, "@LastName", "Tester",
                "@MarketId", marketId, "@LanguageId", 1).Item1;
            if (points > 0) Earn(id, points);
            return id;
        }

        /// <summary>A new staff user (UserManager) of the group and role, password Secret1, last name Tester, loaded back.</summary>
        public static User NewUser(int groupId = 0, int roleId = 0, string email = null)
        {
            email = email ?? Unique("user") + "@pms.local";
            Assert.True(new UserManager().SaveUser(new User { FirstName = Unique("Test"), LastName = "Tester", Email = email, Password = "Secret1", RoleID = roleId,
                GroupId = groupId, IsActive = true }));
            return new UserManager().UsersGet(email).Single();
        }

        public static int[] NewPanelists(int count) => Enumerable.Range(0, count).Select(i => NewPanelist()).ToArray();

        public static void Earn(int panelist, int points, int? project = null, DateTime? date = null) => Assert.True(new PanelistIncentiveManager().PanelistIncentivesSave(
            new PanelistIncentive { PanelistId = panelist, Points = points, ProjectID = project, TransactionDate = date ?? DateTime.Now }));

        public static void Answer(int panelist, int question, string answer) => Assert.True(new PanelistProfilingDataManager().PanelistProfileSave(
            new List<PanelistProfilingData> { new PanelistProfilingData { PanelistId = panelist, QuestionId = (short)question, Answer = answer } }));

        /// <summary>A project (ProjectManager) with its samples, each needing <paramref name="needed"/> completes, loaded back.</summary>
        public static Project NewProject(string name = null, int samples = 1, int needed = 2, int groupId = 0, int marketId = 3, int points = 50, int status = 2)
        {
            name = name ?? Unique("Project ");
            Project p = new Project { ProjectName = name, MarketId = marketId, StatusID = status, ProjectGroupID = groupId, UsersAllowAccess = "7", IsActive = true, CreatedBy = 7 };
            p.ProjectSample = Enumerable.Range(1, samples).Select(i => new ProjectSample
            {
                SampleName = name + "-S" + i, SampleSize = 10, NumberNeeded = needed, MarketId = (byte)marketId, CompletesPointsSample = points, IsActive = true, CreatedBy = 7
            }).ToList();
            int id = new ProjectManager().ProjectsAdd(p);
            Assert.True(id > 0);
            return new ProjectManager().ProjectGetByID(id);
        }

        public const string ClientUrl = "http://client.example/survey?rid=<#uniqueid#>";
        public const string PortalUrl = "http://portal.example/Survey/ID=<#uniqueid#>.aspx";

        /// <summary>Draws the panelists into the sample (ProjectSampleManager); their rows (PanelistID, UniqueID, SurveyUrl, PanelStationUrl).</summary>
        public static DataRow[] Draw(ProjectSample sample, params int[] panelists)
        {
            Assert.True(new ProjectSampleManager().PanelistSurveyPanelistSave(panelists, sample.ProjectId, sample.ID, 0, ClientUrl, PortalUrl, ""));
            return new ProjectSampleManager().SampleReminderPanelistGet(sample.ID).Select().Where(r => panelists.Contains(Convert.ToInt32(r["PanelistID"]))).ToArray();
        }

        /// <summary>A panelist enters the survey through the portal link.</summary>
        public static string Enter(DataRow row, string mode = "live") => new ProjectManager().PanelistSurveySave(new List<string> { row["UniqueID"].ToString(),
            row["PanelistID"].ToString(), row["SurveyUrl"].ToString(), "", "", mode, row["SurveyUrl"].ToString(), "Firefox 120", "", "false" });

        public static List<string> End(string uniqueId, int status, int projectId = 0) =>
            new ProjectManager().ProjectStatusupdate(new PanelistSurvey { UniqueId = uniqueId, PanelistSurveyStatus = status, ProjectId = projectId });

        /// <summary>
        /// The panelist invited into the sample and, for a status past 1 (invited), entering the survey (2 started) and
        /// leaving it with that status (3 completed, 4 terminated, 5 quota full...); the unique id.
        /// </summary>
        public static string Invite(ProjectSample sample, int panelist, int status = 1)
        {
            DataRow row = Draw(sample, panelist).Single();
            if (status > 1) Enter(row);
            if (status > 2) Assert.Equal("Updated", End(row["UniqueID"].ToString(), status)[1]);
            return row["UniqueID"].ToString();
        }

        /// <summary>A scheduled e-mail of the sample (EmailManager, EmailScheduleManager).</summary>
        public static void ScheduleMail(int projectId, int sampleId)
        {
            Emails email = new EmailManager().EmailSave(new Emails { Name = Unique("Invite "), Subject = "Invite", SampleId = sampleId, IsActive = true });
            Assert.True(new EmailScheduleManager().EmailScheduleSave(new EmailSchedule { EmailRowId = email.ID, ProjectID = projectId, IsEmailScheduled = true }));
        }

        public static int NewQuestion(string name, int typeId = 8, byte categoryId = 1, params string[] choices)
        {
            int id = new QuestionManager().QuestionSave(new Question { QuestionName = name, QuestionText = name + " text", QuestionTypeId = typeId,
                QuestionCategoryId = categoryId, Instructions = "Pick one", IsActive = true,
                AnswerChoice = choices.Select((c, i) => new AnswerChoice { AnswerChoiceSequence = (short)(i + 1), AnswerChoiceText = c, IsActive = true }).ToList() });
            Assert.True(id > 0);
            return id;
        }

        public static int NewVendor(string name)
        {
            Assert.True(new VendorManager().SaveVendor(new Vendor { VendorName = name, IsActive = true }));
            return new VendorManager().VendorGet().Single(v => v.VendorName == name).ID;
        }

        /// <summary>The values of a column of the table, as text.</summary>
        public static string[] Column(DataTable table, string name) => table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[name])).ToArray();

        /// <summary>The raw text of the one message that holds marker, waiting for it to arrive in the Maildir.</summary>
        public static string Message(string marker, int tries = 50)
        {
            string folder = MailDir("new");
            for (int i = 0; i < tries; i++, Thread.Sleep(100))
            {
                string[] found = Directory.GetFiles(folder).Select(File.ReadAllText).Where(m => m.Contains(marker)).ToArray();
                if (found.Length > 0) return found.Length == 1 ? found[0] : throw new InvalidOperationException(found.Length + " messages hold " + marker);
            }
            return null;
        }

        /// <summary>A folder of the Maildir (appSettings MailDir), which the mail server fills only where tmp, new and cur exist.</summary>
        public static string MailDir(string sub)
        {
            foreach (string s in new[] { "tmp", "new", "cur" }) Directory.CreateDirectory(Path.Combine(ConfigurationManager.AppSettings["MailDir"], s));
            return Path.Combine(ConfigurationManager.AppSettings["MailDir"], sub);
        }
    }
}
