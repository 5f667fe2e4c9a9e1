/*
 * Checks the e-mail record managers against the database by writing rows through a manager,
 * reading them back, and probing stored columns with the Sql helper. The tests cover send-outs and
 * their log copies, the send log with per-recipient status rows and the response-rate alert built
 * on them, decoded addresses with retention flags, recruitment mail rows, and communiques with
 * their panelist lists. Fixtures come from the statically imported TestData and EmailsSupport
 * helpers. Unique names keep rows from earlier runs or other tests from matching the lookups.
 */
using System;
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.EmailsSupport;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    public class EmailsRecordTests
    {
        [Fact]
        public void EmailRecordsTheirLogCopiesAndSymelorCopiesAreSaved()
        {
            EmailManager manager = new EmailManager();
            // Two samples are made so that the Emails row uses the first and the SYMELOR row the
            // second, which lets each save path be checked against its own sample.
            Project project = NewProject(samples: 2);
            int sample = project.ProjectSample[0].ID;
            // The new object has ID 0, so this save inserts; a nonzero ID on the returned object
            // shows the insert happened. The second save at 24 carries that ID and is expected to
            // update the same row, which the filtered read at 25 confirms through Subject.
            Emails saved = manager.EmailSave(new Emails { Name = Unique("Invite "), Subject = "Invitation", Sender = "panel@pms.local", Content = "<p>Hi</p>", SampleId = sample, ProjectID = project.ID, TemplateId = 5, IsActive = true });
            Assert.NotEqual(0, saved.ID);
            saved.Subject = "Changed";
            manager.EmailSave(saved);
            Emails read = manager.EmailGet(Filter("ID", saved.ID)).Single();
            Assert.Equal("Changed", read.Subject);
            Assert.Equal(sample, read.SampleId);
            // EmailGet with no filter lists every row, including those of other tests, so Contains
            // is used rather than Single.
            Assert.Contains(manager.EmailGet(), e => e.ID == saved.ID);

            // EmailLogSave gets the re-read row and is expected to write a separate copy with its
            // own ID that keeps the changed Subject and the project.
            Emails copy = manager.EmailLogSave(read);
            Assert.NotEqual(0, copy.ID);
            Assert.Equal("Changed", copy.Subject);
            Assert.Equal(project.ID, copy.ProjectID);

            Emails_SYMELOR symelor = new EmailManager_SYMELOR().EmailSave(new Emails_SYMELOR { Name = Unique("Symelor "), Subject = "S", Sender = "panel@pms.local", SampleId = project.ProjectSample[1].ID, IsActive = true });
            Assert.NotEqual(0, symelor.ID);
            Assert.Equal(project.ProjectSample[1].ID, symelor.SampleId);
        }

        [Fact]
        public void SendLogWithItsSentAndOpenedStatusRecords()
        {
            EmailManager manager = new EmailManager();
            int templateId = EmailsTemplateTests.NewTemplate().ID;
            string first = Unique("U"), second = Unique("U");
            // Each of these calls is expected to report exactly one affected row.
            Assert.Equal(1, manager.Emailslog(7, templateId, 1));
            // The status records go to the procedure as a table-valued parameter, with the log row
            // that the same manager wrote just before.
            Assert.Equal(1, manager.EmailsStatus(first, 1));
            Assert.Equal(1, manager.EmailsStatus(second, 1));
            Assert.Equal(templateId.ToString(), Sql("SELECT l.TemplateId FROM Emailstatus s JOIN Emailslog l ON l.ID = s.SourceId WHERE s.UniqueId = @p0", first));

            EmailScheduleManager schedules = new EmailScheduleManager();
            // Both status rows were written with status 1 and none is opened, so the alert row for
            // this template counts Sent 2 and Opened 0. Selecting by TemplateId keeps alert rows
            // from other tests out.
            DataRow alert = schedules.PBResponseRateAlert().Tables[0].Select("TemplateId = " + templateId).Single();
            Assert.Equal(2, Convert.ToInt32(alert["Sent"]));
            Assert.Equal(0, Convert.ToInt32(alert["Opened"]));

            Assert.Equal(1, manager.InsertEmailOpened(first, 2));
            // The CONCAT probe checks two columns at once: "2|1" means Status is 2 and OpenedTime
            // is not null. With one of the two mails opened, the template is expected to leave the
            // alert at 60.
            Assert.Equal("2|1", Sql("SELECT CONCAT(Status, '|', OpenedTime IS NOT NULL) FROM Emailstatus WHERE UniqueId = @p0", first));
            Assert.Empty(schedules.PBResponseRateAlert().Tables[0].Select("TemplateId = " + templateId));
        }

        [Fact]
        public void DecodedAddressesAreStoredWithTheirRetention()
        {
            EmailDecodeManager manager = new EmailDecodeManager();
            string address = Unique("dora") + "@pms.local";
            Assert.True(manager.SaveDecodedEmail(new EmailDecode { Email = address, EncodedMail = "first", ThirtyDaysRetention = true }));
            // A second save for the same address replaces the first rather than adding a row. The
            // probe expects "second" with only the sixty-day flag set, so the thirty-day flag from
            // the first save is cleared. A null entity returns false instead of throwing.
            Assert.True(manager.SaveDecodedEmail(new EmailDecode { Email = address, EncodedMail = "second", SixtyDaysRetention = true }));
            Assert.Equal("second|0|1|0", Sql("SELECT CONCAT(EncodedMail, '|', ThirtyDaysRetention, '|', SixtyDaysRetention, '|', NinetyDaysRetention) FROM EmailDecode WHERE Email = @p0", address));
            Assert.False(manager.SaveDecodedEmail(null));
        }

        [Fact]
        public void RecruitmentMailsAreLoggedAndTheirStatusUpdated()
        {
            EmailManager manager = new EmailManager();
            int panelistCampaignId = Register(Unique("rita") + "@pms.local", 0).PanelistCampaign;
            int id = manager.RecruitmentEmailSave(Unique("rita") + "@pms.local", panelistCampaignId, false, "queued");
            Assert.NotEqual(0, id);
            // The status update is keyed by the panelist campaign, not by the row ID returned at
            // 79. "1|" means IsSent is set and ErrorMessage is null or empty.
            Assert.True(manager.UpdateRecruitmentEmailstatus(panelistCampaignId, true));
            Assert.Equal("1|", Sql("SELECT CONCAT(IsSent, '|', IFNULL(ErrorMessage, '')) FROM RecruitmentEmail WHERE ID = @p0", id));
        }

        [Fact]
        public void CommuniquesWithTheirPanelistsAreListedByMarketAndDate()
        {
            EmailManager manager = new EmailManager();
            int communique = manager.EmailCommuniqueSave(3, 42, 0);
            Assert.NotEqual(0, communique);
            DataTable panelists = new DataTable();
            panelists.Columns.Add("PanelistID", typeof(int));
            int[] pan = NewPanelists(2);
            // pan[0] is added twice, but the save is expected to return 2, so the duplicate is
            // stored only once.
            foreach (int id in new[] { pan[0], pan[1], pan[0] })
            {
                panelists.Rows.Add(id);
            }
            Assert.Equal(2, manager.EmailCommuniquePanelistSave(communique, panelists));

            // The date filter is given MM/dd/yyyy, yyyy-MM-dd, empty and null strings. The
            // communique made today is listed for 42 (the second argument at 89) and today's date,
            // with two recipients and none sent. It is not listed for tomorrow or for 43.
            DataRow listed = manager.GetEamilCommuniques(42, DateTime.Today.ToString("MM/dd/yyyy"), "").Select("ID = " + communique).Single();
            Assert.Equal(2, Convert.ToInt32(listed["Recipients"]));
            Assert.Equal(0, Convert.ToInt32(listed["Sent"]));
            Assert.Empty(manager.GetEamilCommuniques(42, DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), null).Select("ID = " + communique));
            Assert.Empty(manager.GetEamilCommuniques(43, null, null).Select("ID = " + communique));
        }
    }
}
