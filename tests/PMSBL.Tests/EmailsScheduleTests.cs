/*
 * Integration tests for the e-mail scheduling managers, run against the database and the
 * configured mail folder. Each test builds its own projects, samples, panelists and senders with
 * the shared test-data helpers. It saves an e-mail with a body file and a schedule through the
 * Schedule helper, then reads due batches the way a scheduler would. It checks which reads pick a
 * schedule up, who the recipients are and how status updates move or finish the schedule.
 * SendBatch replays a scheduler pass on a Sample batch: send to each recipient, mark them sent,
 * update the sample status, then advance the schedule.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.EmailsSupport;
using static PMSBL.Tests.TestData;
using EmailType = PMSLIB.Enumerations.EmailType;

namespace PMSBL.Tests
{
    public class EmailsScheduleTests
    {
        // The kinds of e-mail (table EmailType): the schedulers' @SenderType.
        static readonly EmailType Sample = (EmailType)1, Campaign = (EmailType)2, Communique = (EmailType)3, Redemption = (EmailType)4, PointsExpiry = (EmailType)5;
        /// <summary>
        /// Folder that GenerateEmail writes each body file to and that the send calls are given, so
        /// both sides must use the same value.
        /// </summary>
        static readonly string FilePath = ConfigurationManager.AppSettings["filepath"];
        readonly EmailManager mails = new EmailManager();
        readonly EmailScheduleManager schedules = new EmailScheduleManager();

        /// <summary>
        /// xUnit creates a new instance for each test, so settings are loaded again before every
        /// test touches the managers.
        /// </summary>
        public EmailsScheduleTests()
        {
            new SettingsManager().GetSettings();
        }

        /// <summary>A new panelist drawn into the sample; returns the panelist.</summary>
        static int InSample(ProjectSample sample, string firstName)
        {
            int panelist = NewPanelist(firstName: firstName);
            Draw(sample, panelist);
            return panelist;
        }

        static ProjectSample NewSample() => NewProject().ProjectSample[0];

        /// <summary>An e-mail record with its body file, and its schedule; returns the schedule.</summary>
        EmailSchedule Schedule(Emails email, EmailSchedule schedule)
        {
            email.Name = Unique("Mail ");
            email.Subject = email.Subject ?? Unique("Subject ");
            email.Content = "<p>Dear #ToName#</p>";
            email.IsActive = true;
            email = mails.EmailSave(email);
            // The body file is named after the e-mail, which is why Name is made unique above.
            mails.GenerateEmail(email.Name, email.Content, FilePath);
            schedule.EmailRowId = email.ID;
            schedule.IsEmailScheduled = true;
            Assert.True(schedules.EmailScheduleSave(schedule));
            return schedules.EmailScheduleGet(Filter("EmailRowId", email.ID)).Single();
        }

        /// <summary>What the scheduler does with a due batch: send each recipient, mark them sent, move the schedule on.</summary>
        List<string> SendBatch(EmailScheduleData batch)
        {
            // The recipients are only those still unsent, and no more than the schedule's
            // EmailPerBatch. With 2 per batch and three panelists, the first call returns two rows
            // and the next returns one.
            DataTable recipients = schedules.PlaceHolderDataGet(batch.ID, Sample);
            List<string> sentTo = new List<string>();
            foreach (DataRow recipient in recipients.Rows)
            {
                // The ListDictionary maps the placeholder in the body to each row's ToName, so
                // "Dear #ToName#" becomes, for example, "Dear Ann Tester".
                Assert.True(mails.SendMail((string)recipient["Email"], "plain", batch, new ListDictionary { { "#ToName#", recipient["ToName"] } }, mails.GetSmtpClient(batch.emailSender), FilePath));
                sentTo.Add((string)recipient["Email"]);
            }
            // The recipients are marked sent before the schedule is advanced, so the next read of
            // this e-mail skips them.
            Assert.True(schedules.PlaceHolderDataStatusUpdate(Ids(recipients.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["ID"])).ToArray()), Sample, batch.SchedulerId, batch.ID));
            Assert.True(schedules.SampleStatusUpdate(Sample, batch.ID));
            // This call moves the schedule on. In the first test, after it runs, a read at the
            // same start time no longer returns the batch, but a read 60 minutes later does.
            Assert.True(schedules.EmailSchedulerStatusUpdate(true, batch.SchedulerId));
            return sentTo;
        }

        /// <summary>
        /// Batches carry the schedule's ID as SchedulerId and the e-mail's ID as ID, so matching on
        /// SchedulerId tells whether a read picked up this schedule.
        /// </summary>
        static bool Reads(List<EmailScheduleData> batches, EmailSchedule schedule)
        {
            return batches.Any(b => b.SchedulerId == schedule.ID);
        }

        [Fact]
        public void ADueBatchIsSentAndItsRecipientsStatusShowsInTheNextRead()
        {
            ProjectSample sample = NewSample();
            foreach (string name in new[] { "Ann", "Bob", "Cy" })
            {
                InSample(sample, name);
            }
            EmailSender sender = NewSender();
            DateTime start = new DateTime(2031, 3, 3, 9, 0, 0);
            EmailSchedule schedule = Schedule(new Emails { Sender = sender.SenderEmail, SampleId = sample.ID, IsScheduled = true },
                new EmailSchedule { EmailPerBatch = 2, FrequencyInMinutes = 60, BatchStartTime = start });

            // One minute before BatchStartTime the schedule is not yet due.
            Assert.False(Reads(schedules.EmailScheduleDataGet(start.AddMinutes(-1), Sample), schedule));
            EmailScheduleData batch = schedules.EmailScheduleDataGet(start, Sample).Single(b => b.SchedulerId == schedule.ID);
            // A batch's ID is the e-mail row, not the schedule, and it carries the sender resolved
            // from the e-mail's Sender address.
            Assert.Equal(schedule.EmailRowId, batch.ID);
            Assert.Equal(sender.ID, batch.emailSender.ID);
            List<string> first = SendBatch(batch);
            Assert.Equal(2, first.Count);
            Assert.Contains("Dear Ann Tester", Message(first[0]));

            // Traced run: three panelists and 2 per batch. The first pass sends Ann and Bob and
            // moves the start on by FrequencyInMinutes. So the old start reads nothing, and
            // start+60 yields only Cy.
            Assert.False(Reads(schedules.EmailScheduleDataGet(start, Sample), schedule));
            batch = schedules.EmailScheduleDataGet(start.AddMinutes(60), Sample).Single(b => b.SchedulerId == schedule.ID);
            List<string> second = SendBatch(batch);
            Assert.Contains("Dear Cy Tester", Message(second.Single()));

            // Once every recipient is sent, the schedule and the e-mail are both switched off, and
            // a later read finds nothing. The sample-wise sent count totals both batches: 2 + 1 =
            // 3.
            Assert.False(Reads(schedules.EmailScheduleDataGet(start.AddDays(1), Sample), schedule));
            Assert.False(schedules.EmailScheduleGet(Filter("ID", schedule.ID)).Single().IsEmailScheduled);
            Assert.False(mails.EmailGet(Filter("ID", batch.ID)).Single().IsScheduled);
            Assert.Equal(3, Convert.ToInt32(new EmailTemplateManager().GetSentEmailSampleWise(sample.ID).Rows[0]["SentCount"]));
        }

        [Fact]
        public void EachSchedulerReadTakesItsShareOfTheDueBatches()
        {
            // Every schedule is due an hour before the read, so only the filters of each read
            // method decide what it returns.
            DateTime read = new DateTime(2031, 3, 3, 10, 0, 0), due = read.AddHours(-1);
            int australia = NewMarket(name: "Australia").ID;
            EmailTemplateManager templates = new EmailTemplateManager();
            string templateName = Unique("Australian ");
            templates.EmailTemplateSave(new EmailTemplate { TemplateName = templateName, Subject = "S", MarketId = australia, IsActive = true });
            int australian = templates.GetEmailTemplate(Filter("TemplateName", templateName)).Single().ID;

            Project project = NewProject(samples: 3);
            int plainSample = project.ProjectSample[0].ID, big = project.ProjectSample[1].ID, small = project.ProjectSample[2].ID;
            // 1001 panelists puts this sample over the first size threshold only. The test expects
            // it in the above-1000 read and in none of the higher ones.
            Draw(project.ProjectSample[1], NewPanelists(1001));
            InSample(project.ProjectSample[2], "Dan");
            EmailSchedule plain = Schedule(new Emails { SampleId = plainSample }, new EmailSchedule { BatchStartTime = due });
            EmailSchedule large = Schedule(new Emails { SampleId = big }, new EmailSchedule { BatchStartTime = due });
            // Day flags: weekdays allows the read's day and notToday forbids it. So notToday is
            // missing from every read, and weekdays is the only schedule the Scheduled read
            // returns.
            EmailSchedule weekdays = Schedule(new Emails { SampleId = small }, new EmailSchedule { BatchStartTime = due, SendOnMonday = true, SendOnTuesday = false });
            EmailSchedule notToday = Schedule(new Emails { SampleId = small }, new EmailSchedule { BatchStartTime = due, SendOnMonday = false });
            // The 12:00–18:00 window does not contain the 10:00 read, so this schedule is expected
            // in no read.
            EmailSchedule outOfHours = Schedule(new Emails { SampleId = small }, new EmailSchedule { BatchStartTime = due, FromTime = read.Date.AddHours(12), ToTime = read.Date.AddHours(18) });
            // The OBRELIN reads split by the market of the e-mail's template. The Australian
            // template sends obrelinAu to the Aus read, and the template-less copy goes to
            // Remaining.
            EmailSchedule obrelinAu = Schedule(new Emails { SampleId = small, TemplateId = australian }, new EmailSchedule { BatchStartTime = due, SamplePageType = "OBRELIN" });
            EmailSchedule obrelin = Schedule(new Emails { SampleId = small }, new EmailSchedule { BatchStartTime = due, SamplePageType = "OBRELIN" });
            EmailSchedule cint = Schedule(new Emails { SampleId = small }, new EmailSchedule { BatchStartTime = due, SamplePageType = "Cint" });
            EmailSchedule fulcrum = Schedule(new Emails { SampleId = small }, new EmailSchedule { BatchStartTime = due, SamplePageType = "Fulcrum" });
            // A redemption e-mail is targeted by an incentive batch rather than a sample. It is
            // left out of all and checked only through the redemption read.
            EmailSchedule redemption = Schedule(new Emails { IncentiveBatchID = new Random().Next(1000000, 90000000) }, new EmailSchedule { BatchStartTime = DateTime.Now.AddMinutes(-1) });
            EmailSchedule[] all = { plain, large, weekdays, notToday, outOfHours, obrelinAu, obrelin, cint, fulcrum };
            // The filter keeps the order of all, so the Assert.Equal checks below compare in that
            // order whatever order a read returns.
            Func<List<EmailScheduleData>, EmailSchedule[]> ours = batches => all.Where(s => Reads(batches, s)).ToArray();

            // Everything due is read here except notToday and outOfHours. A read with the
            // Communique type ignores these sample e-mails.
            Assert.Equal(new[] { plain, large, weekdays, obrelinAu, obrelin, cint, fulcrum }, ours(schedules.EmailScheduleDataGet(read, Sample)));
            Assert.Empty(ours(schedules.EmailScheduleDataGet(read, Communique)));
            Assert.Equal(new[] { large }, ours(schedules.EmailScheduleDataGetabove1000(read, Sample)));
            Assert.Empty(ours(schedules.EmailScheduleDataGetabove2000(read, Sample)));
            Assert.Empty(ours(schedules.EmailScheduleDataGetabove3000(read, Sample)));
            Assert.Empty(ours(schedules.EmailScheduleDataGetabove3001(read, Sample)));
            Assert.Empty(ours(schedules.EmailScheduleDataGetabove5000(read, Sample)));
            Assert.Equal(new[] { weekdays }, ours(schedules.EmailScheduleScheduledDataGet(read, Sample)));
            Assert.Empty(ours(schedules.EmailScheduleScheduledDataGetabove3000(read, Sample)));
            Assert.Equal(new[] { obrelinAu, obrelin }, ours(schedules.EmailScheduleDataGetOBRELIN(read, Sample)));
            Assert.Equal(new[] { obrelinAu }, ours(schedules.EmailScheduleDataGetOBRELIN_Aus(read, Sample)));
            Assert.Empty(ours(schedules.EmailScheduleDataGetOBRELIN_Indonesia(read, Sample)));
            Assert.Equal(new[] { obrelin }, ours(schedules.EmailScheduleDataGetOBRELIN_Remaining(read, Sample)));
            Assert.Equal(new[] { cint }, ours(schedules.EmailScheduleDataGetCint(read, Sample)));
            Assert.Equal(new[] { fulcrum }, ours(schedules.EmailScheduleDataGetFulcrum(read, Sample)));
            // The safe-count read drops plain, the one schedule whose sample has no panelist
            // drawn.
            Assert.Equal(new[] { large, weekdays, obrelinAu, obrelin, cint, fulcrum }, ours(schedules.EmailScheduleDataGetSafeCount(read, Sample)));
            Assert.True(Reads(schedules.EmailScheduleDataGetRedemption(Redemption), redemption));
            Assert.False(Reads(schedules.EmailScheduleDataGetRedemption(Sample), redemption));
        }

        [Fact]
        public void SchedulesAreSavedUpdatedLoggedAndSavedForAnIntegration()
        {
            Project project = NewProject();
            EmailSchedule schedule = Schedule(new Emails { SampleId = project.ProjectSample[0].ID }, new EmailSchedule { EmailPerBatch = 50, FrequencyInMinutes = 30.5m, SendOnMonday = true, BatchStartTime = new DateTime(2031, 1, 1, 8, 0, 0), ProjectID = project.ID });
            // Values round-trip from the database. EmailPerBatch comes back as a short,
            // FrequencyInMinutes as a decimal keeping 30.5, and an unset day flag as null.
            Assert.Equal((short)50, schedule.EmailPerBatch);
            Assert.Equal(30.5m, schedule.FrequencyInMinutes);
            Assert.True(schedule.SendOnMonday);
            Assert.Null(schedule.SendOnTuesday);
            Assert.Contains(schedules.EmailScheduleGet(), s => s.ID == schedule.ID);

            schedule.BatchStartTime = new DateTime(2031, 2, 1, 8, 0, 0);
            schedule.IsEmailScheduled = false;
            // The schedule already has an ID, so this save updates it. The test expects the new
            // start and flag stored, and EmailPerBatch kept.
            Assert.True(schedules.EmailScheduleForPESave(schedule));
            EmailSchedule updated = schedules.EmailScheduleGet(Filter("ID", schedule.ID)).Single();
            Assert.Equal(schedule.BatchStartTime, updated.BatchStartTime);
            Assert.False(updated.IsEmailScheduled);
            Assert.Equal((short)50, updated.EmailPerBatch);

            Assert.True(schedules.EmailScheduleLogSave(updated));
            // Sql helper returns the scalar as a string, so the count is compared as "1".
            Assert.Equal("1", Sql("SELECT COUNT(*) FROM EmailScheduleLog WHERE EmailScheduleID = @p0 AND EmailPerBatch = 50", schedule.ID));
            updated.TimeFrame = new string('x', 101);
            // The test expects a 101-character TimeFrame to make the log save report false rather
            // than throw.
            Assert.False(schedules.EmailScheduleLogSave(updated));

            Emails integration = mails.EmailSave(new Emails { Name = Unique("Cint mail "), SampleId = project.ProjectSample[0].ID, IsActive = true });
            // The second argument names the stored procedure used for the save. The test expects
            // the saved row to be scheduled even though IsEmailScheduled was not set on the
            // object.
            Assert.True(schedules.EmailScheduleForIntegrationSave(new EmailSchedule { EmailRowId = integration.ID, BatchStartTime = DateTime.Now, SamplePageType = "Cint", ProjectID = project.ID }, "EmailScheduleIntegrationSave"));
            EmailSchedule saved = schedules.EmailScheduleGet(Filter("EmailRowId", integration.ID)).Single();
            Assert.Equal("Cint", saved.SamplePageType);
            Assert.True(saved.IsEmailScheduled);
        }

        [Fact]
        public void ACommuniqueBatchGoesToItsPanelistsAndTheirResultsAreSaved()
        {
            // The same second argument, 44, is used again below to list communiques when reading
            // the Sent count.
            int communique = mails.EmailCommuniqueSave(1, 44, 0);
            int ann = NewPanelist(firstName: "Ann"), bob = NewPanelist(firstName: "Bob");
            mails.EmailCommuniquePanelistSave(communique, Ids(ann, bob));
            EmailSender sender = NewSender();
            EmailSchedule schedule = Schedule(new Emails { EmailCommuniqueID = communique, Sender = sender.SenderEmail }, new EmailSchedule { BatchStartTime = DateTime.Now.AddMinutes(-1) });

            // A communique schedule is returned by the communique read and not by the PE read.
            Assert.Contains(schedules.EmailScheduleForCommuniqueGet(DateTime.Now), s => s.ID == schedule.ID);
            Assert.DoesNotContain(schedules.EmailScheduleForPEGet(DateTime.Now), s => s.ID == schedule.ID);
            EmailScheduleData batch = schedules.EmailScheduleDataGetEmailcommuniquetest(communique, Communique).Single();
            Assert.Equal(schedule.ID, batch.SchedulerId);
            DataRow[] recipients = schedules.CommuniquePlaceholdersGet(batch.ID).Rows.Cast<DataRow>().ToArray();
            // Placeholders come back in the order the panelists were attached: Ann, then Bob.
            Assert.Equal(new[] { ann, bob }, recipients.Select(r => Convert.ToInt32(r["PanelistId"])));

            string messageId;
            // SendMails differs from SendMail in taking a name for the message and giving back a
            // message id through the out parameter.
            Assert.True(mails.SendMails((string)recipients[0]["Email"], "plain", batch, new ListDictionary { { "#ToName#", recipients[0]["ToName"] } }, mails.GetDefaultSmtpClient(), FilePath, batch.Name.Replace(" ", ""), out messageId));
            Assert.Contains("Dear Ann Tester", Message((string)recipients[0]["Email"]));
            // Each result row leaves the placeholder list whether the send succeeded or not, so
            // after both calls none remain. Only the successful one counts toward Sent, which is
            // why the count is 1.
            Assert.True(schedules.CommuniqueEmailSentResultSave(schedule.ID, Ids(Convert.ToInt32(recipients[0]["ID"])), true));
            Assert.True(schedules.CommuniqueEmailSentResultSave(schedule.ID, Ids(Convert.ToInt32(recipients[1]["ID"])), false));
            Assert.Equal(0, schedules.CommuniquePlaceholdersGet(batch.ID).Rows.Count);
            Assert.Equal(1, Convert.ToInt32(mails.GetEamilCommuniques(44, null, null).Select("ID = " + communique).Single()["Sent"]));

            Assert.True(schedules.EmailSchedulerStatusUpdate(true, schedule.ID));
            // After the status update the schedule stops appearing in the communique read.
            Assert.DoesNotContain(schedules.EmailScheduleForCommuniqueGet(DateTime.Now), s => s.ID == schedule.ID);
        }

        [Fact]
        public void CampaignSchedulesAndTheSymelorCopies()
        {
            // A send-out's panelists (SendOutPECampaignManager).
            int campaignId = NewCampaign(Unique("Campaign "), 2, 5), sendOutId = NewSendOut(campaignId);
            // The ad hoc save attaches Gil and Hoa to the send-out, and they become the campaign
            // batch's recipients.
            new SendOutPECampaignManager().PEAdhocSendOutSave(sendOutId, campaignId, Ids(NewPanelist(firstName: "Gil"), NewPanelist(firstName: "Hoa")));
            EmailSchedule campaign = Schedule(new Emails { SendOutPEId = sendOutId, CampaignId = campaignId }, new EmailSchedule { BatchStartTime = DateTime.Now.AddMinutes(-1) });
            Assert.Contains(schedules.EmailScheduleForPEGet(DateTime.Now), s => s.ID == campaign.ID);
            EmailScheduleData sendOutBatch = schedules.EmailScheduleDataGet(DateTime.Now, Campaign).Single(b => b.SchedulerId == campaign.ID);
            DataTable panelists = schedules.PlaceHolderDataGet(sendOutBatch.ID, Campaign);
            Assert.Equal("Gil Tester", panelists.Rows[0]["ToName"]);
            // The three-argument overload marks the row without an e-mail id. One of the two
            // panelists stays unsent, and the campaign's sent count becomes 1.
            Assert.True(schedules.PlaceHolderDataStatusUpdate(Ids(Convert.ToInt32(panelists.Rows[0]["ID"])), Campaign, campaign.ID));
            Assert.Equal(1, schedules.PlaceHolderDataGet(sendOutBatch.ID, Campaign).Rows.Count);
            Assert.Equal(1, Convert.ToInt32(new EmailTemplateManager().GetSentEmailsViaCampaignID(campaignId).Rows.Cast<DataRow>().Single()["SentCount"]));

            EmailManager_SYMELOR symelorMails = new EmailManager_SYMELOR();
            EmailScheduleManager_SYMELOR symelorSchedules = new EmailScheduleManager_SYMELOR();
            // The _SYMELOR managers keep a separate set of e-mails and schedules. The main
            // manager's _SYMELOR reads are expected to see what they save.
            Emails_SYMELOR sendOut = symelorMails.EmailSave(new Emails_SYMELOR { Name = Unique("Send-out "), SendOutPEId = NewSendOut(campaignId), IsActive = true });
            Assert.True(symelorSchedules.EmailScheduleForPESave(new EmailSchedule_SYMELOR { EmailRowId = sendOut.ID, BatchStartTime = DateTime.Now.AddMinutes(-1), IsEmailScheduled = true }));
            Assert.Contains(schedules.EmailScheduleForPEGet_SYMELOR(DateTime.Now), s => s.EmailRowId == sendOut.ID);

            ProjectSample sample = NewSample();
            InSample(sample, "Eve");
            InSample(sample, "Fay");
            Emails_SYMELOR invite = symelorMails.EmailSave(new Emails_SYMELOR { Name = Unique("Invite "), SampleId = sample.ID, IsActive = true });
            Assert.True(symelorSchedules.EmailScheduleForPESave(new EmailSchedule_SYMELOR { EmailRowId = invite.ID, BatchStartTime = DateTime.Now.AddMinutes(-1), IsEmailScheduled = true }));
            // The batch is matched on ID because its ID is the e-mail row, here the invite.
            EmailScheduleData batch = schedules.EmailScheduleDataGet_SYMELOR(DateTime.Now, Sample).Single(b => b.ID == invite.ID);
            DataTable recipients = schedules.PlaceHolderDataGet_SYMELOR(invite.ID, Sample);
            Assert.Equal(2, recipients.Rows.Count);
            // The first row is marked with the invite id and the second without it. Both overloads
            // are expected to remove the row from the pending list, 2 then 1.
            Assert.True(schedules.PlaceHolderDataStatusUpdate_SYMELOR(Ids(Convert.ToInt32(recipients.Rows[0]["ID"])), Sample, batch.SchedulerId, invite.ID));
            Assert.Equal(1, schedules.PlaceHolderDataGet_SYMELOR(invite.ID, Sample).Rows.Count);
            Assert.True(schedules.PlaceHolderDataStatusUpdate_SYMELOR(Ids(Convert.ToInt32(recipients.Rows[1]["ID"])), Sample, batch.SchedulerId));
            Assert.True(schedules.EmailSchedulerStatusUpdate_SYMELOR(true, batch.SchedulerId));
            // After both recipients are marked and the scheduler status is updated, the invite is
            // no longer returned as due.
            Assert.DoesNotContain(schedules.EmailScheduleDataGet_SYMELOR(DateTime.Now, Sample), b => b.ID == invite.ID);
        }

        [Fact]
        public void PanelistsOfASampleAndItsTestRead()
        {
            ProjectSample sample = NewSample();
            int gus = InSample(sample, "Gus"), hal = InSample(sample, "Hal");
            // The start is thirty days ahead, yet the test read below still returns it because
            // that read selects by sample, not by due time.
            EmailSchedule later = Schedule(new Emails { SampleId = sample.ID }, new EmailSchedule { BatchStartTime = DateTime.Now.AddDays(30) });

            DataTable panelists = schedules.PanelistForScheduleGet(sample.ID);
            // Panelists come back in the order they were drawn, Gus then Hal.
            Assert.Equal(new[] { gus, hal }, panelists.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["PanelistId"])));
            Assert.All(panelists.Rows.Cast<DataRow>(), r => Assert.EndsWith("@pms.local", (string)r["Email"]));
            Assert.Equal(new[] { gus, hal }, schedules.PanelistGetBySampleID(sample.ID).Select(p => p.ID));
            Assert.Equal(later.ID, schedules.EmailScheduleDataGettest(sample.ID, Sample).Single().SchedulerId);
            // With a third argument of 5, the OBRELIN placeholder read returns both recipients.
            Assert.Equal(2, schedules.PlaceHolderDataGetOBRELIN(later.EmailRowId, Sample, 5).Rows.Count);
            // A type the read does not handle gives null, not an empty table.
            Assert.Null(schedules.PlaceHolderDataGet(later.EmailRowId, EmailType.Unknown));
        }

        [Fact]
        public void PointsExpiryNoticesAreMadeListedAndMailed()
        {
            int market = NewMarket().ID;
            int idle = NewPanelist(market, "Ida"), active = NewPanelist(market, "Abe");
            // Traced case: Ida earned 500 two years ago and redeemed 100 eighteen months ago, so
            // 500 − 100 = 400 points are listed to expire. Abe also has an old 300, but his recent
            // 10 keeps him off the list.
            Earn(idle, 500, date: DateTime.Now.AddYears(-2));
            Earn(active, 300, date: DateTime.Now.AddYears(-2));
            Earn(active, 10);
            // No manager records a redemption of another day.
            Sql("INSERT INTO PanelistIncentive (PanelistId, Points, IsRedemption, TransactionDate) VALUES (@p0, 100, 1, NOW() - INTERVAL 18 MONTH)", idle);
            Assert.True(schedules.PointsExpiration(market));
            // Running expiration twice still leaves a single notice for Ida, so a repeat run does
            // not add a duplicate.
            Assert.True(schedules.PointsExpiration(market));
            DataRow notice = schedules.PointExpiryPanelistGet(market).Rows.Cast<DataRow>().Single();
            Assert.Equal(idle, Convert.ToInt32(notice["PanelistId"]));
            Assert.Equal(400, Convert.ToInt32(notice["Points"]));
            DataRow split = schedules.PointExpiryDataGet(market).Rows.Cast<DataRow>().Single();
            Assert.Equal(1, Convert.ToInt32(split["Panelists"]));

            EmailTemplateManager templates = new EmailTemplateManager();
            string name = Unique("Expiry ");
            templates.EmailTemplateSave(new EmailTemplate { TemplateName = name, Category = "Points Expiry", MarketId = market, Subject = "Your points", IsActive = true });
            int template = templates.GetEmailTemplate(Filter("TemplateName", name)).Single().ID;
            // This e-mail targets no sample. Its recipients come from the expiry notices of the
            // template's market, and the placeholder row carries the 400 points.
            EmailSchedule schedule = Schedule(new Emails { Category = "Points Expiry", TemplateId = template }, new EmailSchedule { BatchStartTime = DateTime.Now.AddMinutes(-1) });
            EmailScheduleData batch = schedules.EmailScheduleDataGetPointsExpiry(PointsExpiry).Single(b => b.SchedulerId == schedule.ID);
            DataRow recipient = schedules.PlaceHolderDataGet(batch.ID, PointsExpiry).Rows.Cast<DataRow>().Single();
            Assert.Equal(400, Convert.ToInt32(recipient["Points"]));
            Assert.True(schedules.PlaceHolderDataStatusUpdate(Ids(Convert.ToInt32(recipient["ID"])), PointsExpiry, batch.SchedulerId));
            // Marking the recipient sent clears their notice from the market's expiry list.
            Assert.Equal(0, schedules.PointExpiryPanelistGet(market).Rows.Count);
        }
    }
}
