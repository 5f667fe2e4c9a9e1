/*
 * Exercises the panelist points and panelist record managers against the database. Panel and
 * TestData helpers create markets with a redemption threshold or joining points, active panelists,
 * projects and catalogue items, and Earn credits points. The tests then check balances, history
 * rows, redemption refusals and their messages, voucher uploads and exports, sweepstakes, the
 * summary report, sessions, mappings, campaign links and suspects. Balances are traced step by
 * step, so each assertion depends on the points earned and spent before it in the same test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    public class PanelistsPointsTests
    {
        /// <summary>
        /// SavePSCatalog returns only a bool, so the item is saved under a Unique name and read
        /// back by that name to get its ID.
        /// </summary>
        static int Catalogue(int market, int points)
        {
            string name = Unique("Gift card ");
            Assert.True(new PSCatalogueManager().SavePSCatalog(new PSCatalog { ItemName = name, Points = points, MarketId = market, IsActive = true }));
            return new PSCatalogueManager().PSCatalogValueGet(new PSCatalog { ItemName = name }).Single().ID;
        }

        [Fact]
        public void EarnedPointsShowInTheHistory()
        {
            int market = Panel.Market(threshold: 250);
            var p = Panel.Active(market: market);
            Project project = NewProject(points: 30);
            // Points earned with a project are described by the project name, and those without a
            // project as Manual. History lists the newest row first, and the top row's balance of
            // 42 is 30 plus 12.
            Earn(p.Panelist, 30, project.ID);
            Earn(p.Panelist, 12);
            PanelistIncentiveManager manager = new PanelistIncentiveManager();
            DataTable history = manager.PanelistIncentivesHistoryGet(p.Panelist);
            Assert.Equal(new[] { "Manual", project.ProjectName }, history.Rows.Cast<DataRow>().Select(r => r["Description"].ToString()));
            Assert.Equal(42, history.Rows[0]["Balance"].ToIntSafe());

            bool verified = true;
            int threshold = 0;
            // verified and threshold are filled through ref. The panelist has no verified mobile
            // number yet, so verified comes back false, and threshold returns the market's 250.
            Assert.Equal(2, manager.GetPanelistIncentivesHistoryforWebAPI(p.Panelist, ref verified, ref threshold).Rows.Count);
            Assert.False(verified);
            Assert.Equal(250, threshold);
        }

        [Fact]
        public void RedemptionPastTheBalanceOrThresholdIsRefused()
        {
            int market = Panel.Market(threshold: 100);
            var p = Panel.Active(market: market);
            int item = Catalogue(market, 150);
            // The threshold is 100, the item costs 150 and the balance is 80, so the first website
            // save is refused. The mobile API checks mobile verification before the threshold,
            // which is why its message changes only after SaveMobile at 383.
            Earn(p.Panelist, 80);
            PanelistIncentiveManager manager = new PanelistIncentiveManager();
            var redemption = new PanelistIncentive { PanelistId = p.Panelist, PSCatalogueId = item };
            string error = null;

            Assert.False(manager.PanelistRedemptionSave(redemption));
            Assert.False(manager.PanelistRedemptionSaveforMobileAPI(redemption, ref error));
            Assert.Equal("Please verify your mobile number before redeeming your points.", error);
            new PanelistManager().SaveMobile("8" + new Random().Next(100000000, 999999999), true, p.Panelist.ToString());
            Assert.False(manager.PanelistRedemptionSaveforMobileAPI(redemption, ref error));
            Assert.Equal("You need a balance of at least 100 points to redeem.", error);

            Earn(p.Panelist, 100);
            // At a balance of 180, the website save succeeds and spends 150, leaving 30. The
            // mobile API then refuses because 30 is below the threshold of 100.
            Assert.True(manager.PanelistRedemptionSave(redemption));
            Assert.False(manager.PanelistRedemptionSaveforMobileAPI(redemption, ref error));
            Assert.Equal("You need a balance of at least 100 points to redeem.", error);
            Earn(p.Panelist, 100);
            Assert.False(manager.PanelistRedemptionSaveforMobileAPI(redemption, ref error));
            // After 100 more points the balance is 130: the threshold is met but the price of 150
            // is not, and the message quotes the balance.
            Assert.Equal("You do not have enough points for this reward: your balance is 130 points.", error);
            Assert.False(manager.PanelistRedemptionSave(redemption));
            // A request carrying Points 120 is accepted even though the item costs 150, and the
            // error is reset to empty. The balance drops by 120, from 130 to 10, and the
            // redemption stays Pending.
            Assert.True(manager.PanelistRedemptionSaveforMobileAPI(new PanelistIncentive { PanelistId = p.Panelist, Points = 120, PSCatalogueId = item }, ref error));
            Assert.Equal("", error);
            DataTable history = manager.PanelistIncentivesHistoryGet(p.Panelist);
            Assert.Equal(10, history.Rows[0]["Balance"].ToIntSafe());
            Assert.Equal("Pending", history.Rows[0]["RedemptionStatus"]);
        }

        [Fact]
        public void UploadedVouchersGoToPendingRedemptionsAndTheExports()
        {
            int market = Panel.Market();
            var p = Panel.Active(market: market);
            int item = Catalogue(market, 10);
            Earn(p.Panelist, 50);
            PanelistIncentiveManager manager = new PanelistIncentiveManager();
            Assert.True(manager.PanelistRedemptionSave(new PanelistIncentive { PanelistId = p.Panelist, PSCatalogueId = item }));

            string code = "V-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // The first voucher names the panelist's address, while the second has no address. The
            // upload is expected to count 1, and the pending redemption from 410 becomes Processed
            // with the first code. The next redemption at 420 then receives the unassigned
            // "-stock" voucher.
            var upload = new PanelistIncentive { PanelistVoucherCode = new List<PanelistVoucherCode> {
                new PanelistVoucherCode { Email = p.Email, VoucherCode = code, Pin = "1234", Amount = 5m, ExpiryDate = DateTime.Now.AddYears(1), PSCatalogueID = item },
                new PanelistVoucherCode { VoucherCode = code + "-stock", Amount = 5m, ExpiryDate = DateTime.Now.AddYears(1), PSCatalogueID = item } } };
            Assert.Equal(1, manager.PanelistIncentiveExcelSave(upload));
            DataRow redeemed = manager.PanelistIncentivesHistoryGet(p.Panelist).Rows[0];
            Assert.Equal(code, redeemed["VoucherCode"]);
            Assert.Equal("Processed", redeemed["RedemptionStatus"]);
            Assert.True(manager.PanelistRedemptionSave(new PanelistIncentive { PanelistId = p.Panelist, PSCatalogueId = item }));
            Assert.Equal(code + "-stock", manager.PanelistIncentivesHistoryGet(p.Panelist).Rows[0]["VoucherCode"]);

            // Exports include other tests' rows, so only this panelist's rows are counted.
            Func<DataTable, int> mine = t => t.Rows.Cast<DataRow>().Count(r => r["PanelistId"].ToIntSafe() == p.Panelist);
            // The export is filtered by market and period. For this market and month, or the range
            // yesterday to today, it holds both redemptions. Another market, next month given as
            // MM/yyyy, or a range ending two days ago hold none. The overload without arguments
            // lists all rows, including the uploaded code.
            Assert.Equal(2, mine(manager.PanelistIncemtivesToExcelConvert(market.ToString(), DateTime.Now.ToString("yyyy-MM"))));
            Assert.Equal(0, mine(manager.PanelistIncemtivesToExcelConvert((market + 1).ToString(), DateTime.Now.ToString("yyyy-MM"))));
            Assert.Equal(0, mine(manager.PanelistIncemtivesToExcelConvert(market.ToString(), DateTime.Now.AddMonths(1).ToString("MM/yyyy"))));
            Assert.Equal(2, mine(manager.PanelistIncemtivesToExcelConvert(market.ToString(), DateTime.Today.AddDays(-1), DateTime.Today)));
            Assert.Equal(0, mine(manager.PanelistIncemtivesToExcelConvert(market.ToString(), DateTime.Today.AddDays(-9), DateTime.Today.AddDays(-2))));
            Assert.Equal(code, manager.PanelistIncemtivesToExcelConvert().Rows.Cast<DataRow>().Single(r => r["VoucherCode"].ToString() == code)["VoucherCode"]);
        }

        [Fact]
        public void SweepstakesAndOfflinePointsChangeTheBalance()
        {
            int market = Panel.Market();
            var p = Panel.Active(market: market);
            PanelistIncentiveManager manager = new PanelistIncentiveManager();
            var offline = new PanelistIncentive { CreatedBy = 3, listPanelistOfflineIncentives = new List<PanelistOfflineIncentives> {
                new PanelistOfflineIncentives { PanelistID = p.Panelist, Points = 25 }, new PanelistOfflineIncentives { PanelistID = 0, Points = 5 } } };
            // One upload row names the panelist with 25 points and the other uses PanelistID 0.
            // Single over the whole export works because the market is new to this test and only
            // the 25-point row appears in it.
            Assert.True(manager.PanelistOfflineIncentiveExcelSave(offline));
            Assert.Equal(25, manager.PanelistOfflineIncentivesToExcelConvert(market.ToString(), DateTime.Now.ToString("yyyy-MM")).Rows.Cast<DataRow>().Single()["Points"].ToIntSafe());

            // The sweepstake spends 15 of 25, so Result is 1 and the balance 10. A second spend of
            // 15 exceeds 10 and returns Result 0. The demo export then shows 25 earned, 15 spent
            // and 10 left.
            DataRow spent = manager.PanelistSweepStakesave(p.Panelist, 15, 0).Rows[0];
            Assert.Equal(1, spent["Result"].ToIntSafe());
            Assert.Equal(10, spent["PointBalance"].ToIntSafe());
            Assert.Equal(0, manager.PanelistSweepStakesave(p.Panelist, 15, 0).Rows[0]["Result"].ToIntSafe());

            DataRow total = manager.PanelistIncemtivesToExcelConvertDemo().Rows.Cast<DataRow>().Single(r => r["PanelistId"].ToIntSafe() == p.Panelist);
            Assert.Equal("25|15|10", total["PointsEarned"] + "|" + total["PointsSpent"] + "|" + total["PointBalance"]);
        }

        [Fact]
        public void SummaryCountsSurveysPointsAndHistories()
        {
            int market = Panel.Market(joiningPoints: 40);
            var p = Panel.Active(market: market);
            Project project = NewProject(samples: 6);
            // Six invites use statuses 1, 3, 3, 4, 5 and 2. Five count as responses, so status 1
            // is not one. The two 3s give 2 completes, and 2, 4 and 5 give one each of QF, SNC and
            // terminates.
            int[] statuses = { 1, 3, 3, 4, 5, 2 };
            for (int i = 0; i < 6; i++) Invite(project.ProjectSample[i], p.Panelist, statuses[i]);
            Earn(p.Panelist, 60, project.ID);
            new PanelistIncentiveManager().PanelistSweepStakesave(p.Panelist, 30, 0);

            PanelistSummaryReport summary = new PanelistSummaryReportManager().PanelistSummaryGet(p.Panelist, null);
            Assert.Equal(p.Email, summary.Email);
            Assert.Equal("Active", summary.Status);
            Assert.Equal(6, summary.TotalInvites);
            Assert.Equal(5, summary.NoOfResponse);
            Assert.Equal(2, summary.TotalCompletes);
            Assert.Equal(1, summary.TotalQF);
            Assert.Equal(1, summary.TotalSNC);
            Assert.Equal(1, summary.TotalTerminates);
            // RR is 5 responses of 6 invites, or 83.3333 percent to four places, and CR is 2
            // completes of 5 responses, or 40. Points earned are 40 for joining plus 60 for the
            // project, making 100, and the 30-point sweepstake leaves 70.
            Assert.Equal(83.3333m, summary.RR);
            Assert.Equal(40m, summary.CR);
            Assert.Equal(100, summary.PointsEarned);
            Assert.Equal(70, summary.PointBalance);
            Assert.Equal(new[] { "Completed", "Registered" }, summary.EarnedHistory.Select(h => h.SourceStatus));
            Assert.Equal("SweepStakes", summary.RedemptionHistory.Single().Source);
            // With ID 0 the summary is found by address, and an unknown address returns null.
            Assert.Equal(p.Panelist, new PanelistSummaryReportManager().PanelistSummaryGet(0, p.Email).PanelistID);
            Assert.Null(new PanelistSummaryReportManager().PanelistSummaryGet(0, Panel.NewEmail()));
        }
    }

    public class PanelistsRecordsTests
    {
        [Fact]
        public void SessionsAreSavedAndGiveTheDevices()
        {
            var a = Panel.Active();
            var b = Panel.Active();
            PanelistSessionManager manager = new PanelistSessionManager();
            PanelistSession saved = manager.PanelistSessionSave(new PanelistSession { PanelistId = a.Panelist, PSessionId = "S" + a.Panelist, IP = "1.1.1.1" });
            Assert.True(saved.ID > 0);
            Assert.NotNull(saved.SessionStart);
            // Saving again with the same panelist and PSessionId returns the same row. The IP from
            // the first save is kept while DeviceId is added, so the save updates the row rather
            // than overwriting it.
            Assert.Equal(saved.ID, manager.PanelistSessionSave(new PanelistSession { PanelistId = a.Panelist, PSessionId = "S" + a.Panelist, DeviceId = "phone-a" }).ID);
            Assert.Equal("1.1.1.1|phone-a", manager.PanelistSessionGet(Filter("ID", saved.ID)).Select(s => s.IP + "|" + s.DeviceId).Single());
            manager.PanelistSessionSave(new PanelistSession { PanelistId = b.Panelist, PSessionId = "S" + b.Panelist, DeviceId = "phone-b" });
            // Panelist IDs go in as one comma-separated string, and devices come back in that
            // order. "0" matches no session.
            Assert.Equal(new[] { "phone-a", "phone-b" }, manager.GetPanelistDeviceID(a.Panelist + "," + b.Panelist).Select(s => s.DeviceId));
            Assert.Empty(manager.GetPanelistDeviceID("0"));
        }

        [Fact]
        public void MappingsAreSavedAndRead()
        {
            string column = "Col" + Guid.NewGuid().ToString("N").Substring(0, 8);
            PanelistMappingManager manager = new PanelistMappingManager();
            Assert.True(manager.PanelistMappingSave(new PanelistMapping { ColumnName = column, QuestionId = 12, IsActive = true }));
            PanelistMapping mapping = manager.PanelistMappingGet(Filter("ColumnName", column)).Single();
            Assert.Equal(12, mapping.QuestionId);
            mapping.QuestionId = 13;
            // Saving the read-back mapping with its ID updates it in place rather than inserting a
            // second row.
            Assert.True(manager.PanelistMappingSave(mapping));
            Assert.Equal(13, manager.PanelistMappingGet(Filter("ID", mapping.ID)).Single().QuestionId);
            Assert.Contains(manager.PanelistMappingGet(), m => m.ID == mapping.ID);
        }

        [Fact]
        public void PanelistCampaignsAreSavedAndRead()
        {
            var p = Panel.Active();
            int campaign = Panel.Campaign(2);
            PanelistCampaignManager manager = new PanelistCampaignManager();
            PanelistCampaign link = manager.PanelistCampaignSave(new PanelistCampaign { PanelistId = p.Panelist, CampaignId = campaign, IsActive = true });
            Assert.True(link.ID > 0);
            // Panel.Active already links the panelist to a campaign, so the new link is listed
            // after it. Saving with IsActive false returns the link deactivated.
            Assert.Equal(new[] { p.PanelistCampaign, link.ID }, manager.PanelistCampaignGet(Filter("PanelistId", p.Panelist)).Select(c => c.ID));
            link.IsActive = false;
            Assert.False(manager.PanelistCampaignSave(link).IsActive);
            Assert.Contains(manager.PanelistCampaignGet(), c => c.ID == link.ID && c.CampaignId == campaign);
        }

        [Fact]
        public void SuspectsAreUploadedAndTheirWarningMailsQueued()
        {
            var p = Panel.Active();
            PanelistSuspectManager manager = new PanelistSuspectManager();
            DataSet saved = manager.PanelistSuspectExcelSave(new List<PanelistSuspectCS> {
                new PanelistSuspectCS { PanelistId = p.Panelist, Remark = "speeding", SuspectedByClientName = "Client A", CreatedDate = DateTime.Now },
                new PanelistSuspectCS { PanelistId = 0, Remark = "unknown", SuspectedByClientName = "Client A", CreatedDate = DateTime.Now } });
            int suspect = saved.Tables[0].Rows.Cast<DataRow>().Single()["ID"].ToIntSafe();
            // The saved suspect with its new ID comes back in Tables[0], while the row for unknown
            // panelist 0 is returned in Tables[1].
            Assert.Equal(0, saved.Tables[1].Rows[0]["PanelistId"].ToIntSafe());

            DataRow queued = manager.PanelistSuspectedgetForSendingmail().Rows.Cast<DataRow>().Single(r => r["ID"].ToIntSafe() == suspect);
            Assert.Equal(p.Email, queued["Email"]);
            Assert.Equal("speeding", queued["Remark"]);
            DataTable sent = new DataTable();
            sent.Columns.Add("ID", typeof(int));
            sent.Rows.Add(suspect);
            // Marking the suspect's ID as mailed, through a one-column ID table, removes it from
            // the sending list.
            Assert.True(manager.PanelistSuspectisMailSentStatusUpdate(sent));
            Assert.DoesNotContain(manager.PanelistSuspectedgetForSendingmail().Rows.Cast<DataRow>(), r => r["ID"].ToIntSafe() == suspect);
        }
    }
}
