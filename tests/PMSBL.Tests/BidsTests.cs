/*
 * Follows a bid through BidManager. SaveBasicBidDetails creates it and sets the revision; the
 * cost, document and role steps save against that same revision, and a basic save after submission
 * opens a new one. The revision id is passed by ref through every step, so the steps must run in
 * order on one variable. Other tests cover access sharing, status changes, follow-up, dashboard
 * search, RFP autofill from an account, the monthly report and rate-card CPI. NewBid, NewBidId and
 * Template are also used by BidsClientVersionTests.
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
    public class BidsTests
    {
        /// <summary>
        /// Account 7, currency 1 and creator user 3 are fixed; the type of study defaults to 2.
        /// Access tests below rely on creator 3.
        /// </summary>
        internal static Bid NewBid(string name, int typeOfStudy = 2)
        {
            return new Bid
            {
                OppurtunityName = name, AccountEntityID = 7, MethodologyID = "1,2", TypeOfStudyID = typeOfStudy,
                RfpDescription = "Tracking study", CurrencyID = 1, ClientName = "Client of " + name, CreatedBy = 3, ShowGrandTotal = true
            };
        }

        /// <summary>A new bid saved by its first step; returns its id and sets its BidID.</summary>
        internal static int NewBidId(BidManager manager, Bid bid, ref int revision)
        {
            // The first step saves the bid with one audience (id 1) and returns its id, which is
            // copied into the bid so later steps update it.
            bid.BidID = manager.SaveBasicBidDetails(bid, new List<BidAudience> { new BidAudience { AudienceID = 1 } }, true, true, ref revision);
            return bid.BidID;
        }

        internal static List<StandardTemplate> Template()
        {
            // One row for market 2: 200 completes at CPI 2.00 give TotalCosts 400, which the
            // detail and client-version checks expect.
            return new List<StandardTemplate>
            {
                new StandardTemplate { MarketID = 2, AudienceId = 1, AudienceSegment = "Adults 18+", IR = "40", CompletesRequired = "200",
                    Feasibility = "250", LOIinminutes = "10", CPI = "2.00", TotalCosts = "400", FieldTime = "5 days", TableName = "Main" }
            };
        }

        static DataRow Header(int bidId)
        {
            // Table 0 of GetBidDetails is the bid header; the tests read status, follow-up and
            // IsActive from it.
            return new BidManager().GetBidDetails(bidId).Tables[0].Rows[0];
        }

        [Fact]
        public void BidSavedInStepsKeepsOneIdAndCountsItsRevisions()
        {
            BidManager manager = new BidManager();
            Bid bid = NewBid(Unique("Steps "));
            // The executive is in group 3, the Bid Team (UserGroups.IsRFP); the shared user is in
            // group 1.
            User executive = NewUser(3), shared = NewUser(1); // group 3, the Bid Team (UserGroups.IsRFP): a bid executive
            bid.BidExecutiveID = executive.ID;
            // The access list includes an id with no user (99999). Only real users' emails reach
            // the notify list below.
            bid.AllowAccessTo = shared.ID + ",99999";
            int revision = 0;
            // Two audiences are saved, so table 1 of the details has two rows.
            int id = manager.SaveBasicBidDetails(bid, new List<BidAudience> { new BidAudience { AudienceID = 1 }, new BidAudience { AudienceID = 2 } },
                true, true, ref revision);
            Assert.True(id > 0);
            Assert.True(revision > 0);
            // The first revision id is kept to show that the later steps do not change it.
            int first = revision;
            bid.BidID = id;

            List<BidvendorCost> vendors = new List<BidvendorCost> { new BidvendorCost { MarketID = 2, VendorID = 4, CompletesRequired = "200",
                CPI = "1.50", TotalCost = 300, Margin = 20, Ir = "40", AudienceId = 1 } };
            // The cost step returns the bid id and leaves the revision as it was.
            Assert.Equal(id, manager.saveBidVendorDataCollectionCosts(bid, Template(), vendors, false, true, true, ref revision));
            Assert.Equal(first, revision);
            // Without a header row the bid is the revision's.
            Assert.Equal(id, manager.SaveBidOtherCosts(null, new List<OtherCosts> { new OtherCosts { CostTypeID = 1, NumberOfMarkets = 1,
                TotalCost = 150, FieldTime = "2 days" } }, false, true, ref revision));
            Assert.Equal(first, revision);

            // The notify list already holds an address. The final full-service step keeps it and
            // adds the executive and the shared user.
            List<string> notify = new List<string> { "kept@pms.local" };
            Assert.Equal(id, manager.SaveFullServiceBidFinalDetails(bid, new List<BidDocumentLibrary> { new BidDocumentLibrary { DocumentsLinkID = 4 } },
                null, new List<RolesandResponsibilities> { new RolesandResponsibilities { RolesAndResponsibilitiesid = 1, IsBArole = true } },
                true, true, false, true, ref revision, ref notify));
            Assert.Equal(first, revision);
            Assert.Equal(new[] { "kept@pms.local", executive.Email, shared.Email }.OrderBy(e => e), notify.OrderBy(e => e));

            DataSet details = manager.GetBidDetails(id);
            Assert.Equal(bid.OppurtunityName, details.Tables[0].Rows[0]["OppurtunityName"]);
            Assert.Equal("Submitted", details.Tables[0].Rows[0]["BidStatus"]);
            // Tables 1 to 6 hold 2 audiences, then one row each for template, vendor cost, other
            // cost, document and role.
            Assert.Equal(new[] { 2, 1, 1, 1, 1, 1 }, Enumerable.Range(1, 6).Select(t => details.Tables[t].Rows.Count));
            Assert.Equal("400", details.Tables[2].Rows[0]["TotalCosts"]);
            Assert.Equal(150m, details.Tables[4].Rows[0]["TotalCost"]);

            // A save after the RFP opens revision 2 of the same bid.
            bid.OppurtunityName += " v2";
            // A null audience list leaves the saved audiences in place; two are still there at the
            // end.
            Assert.Equal(id, manager.SaveBasicBidDetails(bid, null, true, false, ref revision));
            Assert.NotEqual(first, revision);
            DataTable revisions = new DashBoardManager().GetRevisions(id);
            // The revision list shows revision 1 marked final and the new revision 2 not final.
            Assert.Equal(new[] { 1, 2 }, revisions.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["RevisionNo"])));
            Assert.Equal(new[] { true, false }, revisions.Rows.Cast<DataRow>().Select(r => (bool)r["IsFinal"]));
            // The second revision's RevisionId is the value now held in the ref variable.
            Assert.Equal(revision, Convert.ToInt32(revisions.Rows[1]["RevisionId"]));
            DataRow header = Header(id);
            Assert.Equal(bid.OppurtunityName, header["OppurtunityName"]);
            // Opening a new revision puts the bid back to "In Progress".
            Assert.Equal("In Progress", header["BidStatus"]);
            Assert.Equal(2, manager.GetBidDetails(id).Tables[1].Rows.Count);
        }

        [Fact]
        public void SampleOnlyBidCreatesItsRfp()
        {
            BidManager manager = new BidManager();
            // Type of study 1 is the sample-only kind used by SaveSampleOnlyBidFinalDetails.
            Bid bid = NewBid(Unique("Sample only "), 1);
            User executive = NewUser(3);
            bid.BidExecutiveID = executive.ID;
            int revision = 0;
            int id = NewBidId(manager, bid, ref revision);
            List<string> notify = new List<string> { "old@pms.local" };
            Assert.Equal(id, manager.SaveSampleOnlyBidFinalDetails(bid, new List<BidDocumentLibrary> { new BidDocumentLibrary { DocumentsLinkID = 2 } },
                false, true, ref revision, ref notify));
            Assert.Equal(new[] { executive.Email }, notify);

            string uniqueId = manager.GetUniqueId(id);
            // GetUniqueId returns a 36-character id, the length of a hyphenated GUID.
            // getRfpDetails looks the bid up by it.
            Assert.Equal(36, uniqueId.Length);
            DataTable rfp = manager.getRfpDetails(uniqueId);
            Assert.Equal(id, Convert.ToInt32(rfp.Rows[0]["BidID"]));
            Assert.Equal(bid.OppurtunityName, rfp.Rows[0]["OppurtunityName"]);
            Assert.Equal("Submitted", rfp.Rows[0]["BidStatus"]);
            // The executive name is the first name plus "Tester", the last name NewUser gives.
            Assert.Equal(executive.FirstName + " Tester", rfp.Rows[0]["BidExecutiveName"]);
            Assert.Single(manager.GetBidDetails(id).Tables[5].Rows);
        }

        [Fact]
        public void BidAccessIsSharedAndChecked()
        {
            BidManager manager = new BidManager();
            int revision = 0;
            int id = NewBidId(manager, NewBid(Unique("Access ")), ref revision);
            // The access list is stored as given and returned as the same string.
            Assert.True(manager.UpdateAllowAccessForBid(id, "5,9"));
            Assert.Equal("5,9", manager.GetBidAccessDetails(id));
            // ChkBidAccess(user) returns the bids that user may see. User 5 is in the access list
            // and 3 is the creator; user 7 is neither.
            Bid checkedBid = manager.ChkBidAccess(5).Single(b => b.BidID == id);
            Assert.Equal("5,9", checkedBid.AllowAccessTo);
            Assert.Equal(3, checkedBid.CreatedBy);
            Assert.Contains(manager.ChkBidAccess(3), b => b.BidID == id);
            Assert.DoesNotContain(manager.ChkBidAccess(7), b => b.BidID == id);
        }

        [Fact]
        public void BidIsDeletedReopenedAndFollowedUp()
        {
            BidManager manager = new BidManager();
            Bid bid = NewBid(Unique("Status "), 1);
            int revision = 0;
            int id = NewBidId(manager, bid, ref revision);
            List<string> notify = new List<string>();
            manager.SaveSampleOnlyBidFinalDetails(bid, null, false, false, ref revision, ref notify);
            // Submitting with no documents still sets status id 2.
            Assert.Equal(2, Convert.ToInt32(Header(id)["BidStatusID"]));

            // ChangeBidStatus moves the submitted bid back to status 1.
            Assert.True(manager.ChangeBidStatus(id));
            Assert.Equal(1, Convert.ToInt32(Header(id)["BidStatusID"]));

            // A "NotDone" follow-up is stored as FollowUpStatus 2, with its remarks.
            Assert.True(manager.bidfollowup(new BidFollowUp { BidId = id, Status = "NotDone", Remarks = "Call the client" }));
            Assert.Equal(2, Convert.ToInt32(Header(id)["FollowUpStatus"]));
            Assert.Equal("Call the client", Header(id)["FollowUpRemarks"]);

            // DeleteBid is soft: the header remains with IsActive false, and the bid leaves even
            // its creator's access list.
            Assert.True(manager.DeleteBid(id));
            Assert.False((bool)Header(id)["IsActive"]);
            Assert.DoesNotContain(manager.ChkBidAccess(3), b => b.BidID == id);
        }

        [Fact]
        public void DashboardSearchFindsBids()
        {
            BidManager manager = new BidManager();
            string name = Unique("Dashboard ");
            int revision = 0;
            Bid bid = NewBid(name);
            User executive = NewUser(3);
            bid.BidExecutiveID = executive.ID;
            int id = NewBidId(manager, bid, ref revision);
            manager.UpdateAllowAccessForBid(id, "41,42");

            // Turns a flat name/value array into parameter pairs, e.g. { "@A", 1, "@B", 2 } into
            // (@A, 1), (@B, 2), then returns the BidIDs of the matching rows.
            Func<object[], List<int>> search = filters => new DashBoardManager().GetSearchList(
                Enumerable.Range(0, filters.Length / 2).Select(i => new KeyValuePair<string, object>((string)filters[2 * i], filters[2 * i + 1])).ToList())
                .Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["BidID"])).ToList();
            // "Dashboard " is 10 characters, so Substring(10) is the unique tail of the name; a
            // partial name still finds the bid.
            Assert.Equal(new[] { id }, search(new object[] { "@OppurtunityName", name.Substring(10) }));
            // User 42 is in the access list, so all four filters together still match. User 43 is
            // not, and status 2 does not match a bid still at status 1.
            Assert.Equal(new[] { id }, search(new object[] { "@OppurtunityName", name, "@BidExecutiveID", executive.ID, "@BidStatusID", 1, "@UserID", 42 }));
            Assert.Empty(search(new object[] { "@OppurtunityName", name, "@UserID", 43 }));
            Assert.Empty(search(new object[] { "@OppurtunityName", name, "@BidStatusID", 2 }));
            Assert.Equal(executive.FirstName + " Tester", new DashBoardManager().GetSearchList(Filter("@BidID", id)).Rows[0]["BidExecutiveName"]);
        }

        [Fact]
        public void RfpFormIsFilledFromTheAccountAndTheExecutives()
        {
            string parent = Unique("Parent ");
            // SaveRfpClient returns the new account in table 0 and its office location in table 1.
            DataSet client = new AccountEntityManager().SaveRfpClient(new AccountEntityRequest { OriginParentName = parent, Region = "APAC",
                ClientName = "Office client", OfficeLocation = "Mumbai", City = "Mumbai", EmailId = "client@pms.local", CreatedBy = "3" });
            int account = Convert.ToInt32(client.Tables[0].Rows[0]["AccountEntityID"]);
            RfpManager rfp = new RfpManager();
            Assert.Contains(rfp.FillaccountentityfromDB().Rows.Cast<DataRow>(), r => Convert.ToInt32(r["AccountEntityID"]) == account);
            DataRow filled = rfp.autofillbasedonaccountentity(account).Rows[0];
            // With no bids yet, autofill gives the account name as parent and region joined by " -
            // ", the client name, and the new office location id.
            Assert.Equal(parent + " - APAC", filled["AccountEntityName"]);
            Assert.Equal("Office client", filled["ClientName"]);
            Assert.Equal(Convert.ToInt32(client.Tables[1].Rows[0]["ID"]), Convert.ToInt32(filled["OfficeLocation"]));

            BidManager manager = new BidManager();
            int revision = 0;
            Bid older = NewBid(Unique("Older "));
            older.AccountEntityID = account;
            NewBidId(manager, older, ref revision);
            Bid latest = NewBid(Unique("Latest "));
            latest.AccountEntityID = account;
            User executive = NewUser(3);
            latest.BidExecutiveID = executive.ID;
            latest.OfficeLocation = 6;
            revision = 0;
            // Each new bid starts from revision 0, like every other first step in these tests.
            NewBidId(manager, latest, ref revision);
            // With bids on the account, autofill takes the client name, executive and office
            // location (6) from the latest bid.
            filled = rfp.autofillbasedonaccountentity(account).Rows[0];
            Assert.Equal(latest.ClientName, filled["ClientName"]);
            Assert.Equal(executive.FirstName + " Tester", filled["BidExecutiveName"]);
            Assert.Equal(6, Convert.ToInt32(filled["OfficeLocation"]));
            // An account with no row gives an empty table.
            Assert.Empty(rfp.autofillbasedonaccountentity(int.MaxValue).Rows);

            Assert.Contains(rfp.FillbidexecutivenamefromDB().Rows.Cast<DataRow>(), r => (string)r["Email"] == executive.Email);
            BidExecutive listed = new BidExecutiveManager().GetExecutiveList().Single(e => e.ID == executive.ID);
            Assert.Equal(executive.FirstName + " Tester", listed.Name);
            Assert.Equal(executive.Email, listed.Email);
            // A group 1 user is not a bid executive.
            Assert.DoesNotContain(new BidExecutiveManager().GetExecutiveList(), e => e.ID == NewUser(1).ID);
        }

        [Fact]
        public void MonthlyReportCountsTheMonthsBids()
        {
            // Other tests also add bids this month, so the report is compared against a snapshot
            // taken first. One submitted and one in-progress bid raise the total by 2.
            DateTime now = DateTime.Now;
            RfpReport before = new RfpReportManager().getreport(now.Year, now.Month);
            BidManager manager = new BidManager();
            int revision = 0;
            Bid submitted = NewBid(Unique("Report "), 1);
            NewBidId(manager, submitted, ref revision);
            List<string> notify = new List<string>();
            manager.SaveSampleOnlyBidFinalDetails(submitted, null, false, false, ref revision, ref notify);
            revision = 0;
            NewBidId(manager, NewBid(Unique("Report ")), ref revision);

            RfpReport after = new RfpReportManager().getreport(now.Year, now.Month);
            Assert.Equal(before.TotalBids + 2, after.TotalBids);
            Assert.Equal(before.SubmittedBids + 1, after.SubmittedBids);
            Assert.Equal(before.InProgressBids + 1, after.InProgressBids);
            // A month long before any test data has no bids.
            Assert.Equal(0, new RfpReportManager().getreport(1990, 1).TotalBids);
        }

        [Fact]
        public void CpiComesFromTheMatchingRateCard()
        {
            RateCardManager manager = new RateCardManager();
            Assert.Equal(new[] { "B2B Standard", "Genpop Standard" }, manager.LoadRateCarddropdown().Select(r => r.RateCardName));
            // The arguments 40, 200, 10 match the Template row's IR, completes and LOI, and India
            // Genpop returns its 2.00. Lowering the IR to 5 gives 6.00, and 2000 completes give
            // 1.80.
            Assert.Equal("2.00", manager.GetCpi("India", 1, "Genpop Standard", 40, 200, 10));
            Assert.Equal("6.00", manager.GetCpi("India", 1, "Genpop Standard", 5, 200, 10));
            Assert.Equal("22.00", manager.GetCpi("United States", 1, "Genpop Standard", 20, 500, 25));
            Assert.Equal("1.80", manager.GetCpi("India", 1, "Genpop Standard", 40, 2000, 10));
            Assert.Equal("6.00", manager.GetCpi("India", 2, "B2B Standard", 40, 200, 10));
            // A rate card that does not fit the second argument, or an unknown country, gives an
            // empty string rather than a price.
            Assert.Equal(string.Empty, manager.GetCpi("India", 2, "Genpop Standard", 40, 200, 10));
            Assert.Equal(string.Empty, manager.GetCpi("Atlantis", 1, "Genpop Standard", 40, 200, 10));

            string image = "data:image/png;base64," + Guid.NewGuid().ToString("N");
            // insertimage stores the string as given. A unique value lets the count of matching
            // rows be exactly "1".
            manager.insertimage(image);
            System.Data.SqlClient.SqlCommand count = new System.Data.SqlClient.SqlCommand("SELECT COUNT(*) FROM RateCardImage WHERE Image = @Image");
            count.Parameters.AddWithValue("@Image", image);
            Assert.Equal("1", new PMSDAL.SqlHelper().ExecuteScalar(count));
        }
    }
}
