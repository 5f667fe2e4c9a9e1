/*
 * Exercises vendor handling through two managers: VendorManager keeps a simple vendor list with
 * soft delete, partner lookups and UTM lists, while VendorMangementManager keeps a vendor register
 * with statuses, countries, document paths and per-project ratings. In these tests vendors are
 * tied to projects through opBAL.insertVcost cost rows, which both the partner list and the
 * rated-vendor list read. Names come from TestData.Unique and projects from NewProject, so
 * assertions pick out the test's own rows with Contains, Single or a name filter rather than
 * expecting an empty table.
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
    public class BidsVendorTests
    {
        /// <summary>Registers a vendor and returns its id.</summary>
        static int Register(VendorMangementManager manager, string name, string country = "India,Germany", string status = "Active")
        {
            // Every field is filled, so the edit and path getters later have book, rate and E28
            // paths to return.
            Assert.Equal("Vendor details saved successfully", manager.InsertVendorDetails(name, "1 Main Street", 2, status,
                "Healthcare", "Online", "Panel of 1M", country, "/docs/book.pdf", "/docs/rates.xlsx", "/docs/e28.pdf", 3));
            // The id is read from the first row of a name search, so the name must not match
            // another vendor's; callers pass names from Unique.
            return Convert.ToInt32(manager.SearchVendorDetails(name).Rows[0]["ID"]);
        }

        [Fact]
        public void VendorsAreSavedFoundAndDeleted()
        {
            VendorManager manager = new VendorManager();
            string name = Unique("Vendor ");
            // A vendor without an ID is saved as a new one, then found again in VendorGet by its
            // name, which Single requires to be the only match.
            Assert.True(manager.SaveVendor(new Vendor { VendorName = name, IsActive = true, CreatedBy = 3 }));
            Vendor saved = manager.VendorGet().Single(v => v.VendorName == name);
            Assert.True(saved.IsActive);

            saved.VendorName = name + " Ltd";
            // Saving the fetched vendor again, ID included, is expected to update it in place: the
            // seed list shows the new name under the same ID.
            Assert.True(manager.SaveVendor(saved));
            Assert.Contains(new KeyValuePair<string, string>(saved.ID.ToString(), name + " Ltd"), manager.GetSeedValue());
            // A new manager searches through GetVendor, one that has saved through VendorGet.
            List<KeyValuePair<string, object>> byName = Filter("@VendorName", name);
            Assert.Equal(saved.ID, new VendorManager().VendorSearchByName(byName).Single().ID);
            Assert.Equal(saved.ID, manager.VendorSearchByName(byName).Single().ID);

            saved.ModifiedBy = 4;
            saved.ModifiedDate = DateTime.Now;
            // Deleting uses the ModifiedBy and ModifiedDate set above and is expected to keep the
            // row but mark it inactive: the name search still finds it with IsActive false, while
            // the seed list drops it.
            Assert.True(manager.DeleteVendor(saved));
            Assert.False(manager.VendorSearchByName(byName).Single().IsActive);
            Assert.DoesNotContain(manager.GetSeedValue(), p => p.Key == saved.ID.ToString());
        }

        [Fact]
        public void PartnersUtmListsAndTheProjectCheck()
        {
            VendorManager manager = new VendorManager();
            string name = Unique("Partner ");
            // Saved without CreatedBy; only the name and active flag matter for the partner lists.
            manager.SaveVendor(new Vendor { VendorName = name, IsActive = true });
            int vendorId = manager.VendorGet().Single(v => v.VendorName == name).ID;
            int projectId = NewProject().ID;
            // The cost row is what ties the vendor to the project; insertVcost is expected to
            // return a positive id.
            Assert.True(new opBAL().insertVcost(0, projectId, vendorId, 2.5, "USD", 10, 25, 3, DateTime.Now) > 0);

            // po_mode is ON in the test configuration: the partners of the project's purchase orders.
            Assert.Equal(new[] { new KeyValuePair<string, string>(vendorId.ToString(), name) }, manager.getpartners(projectId.ToString()));
            // A new project with no cost rows has no partners.
            Assert.Empty(manager.getpartners(NewProject().ID.ToString()));
            // With po_mode off, every partner.
            Assert.Contains(new KeyValuePair<string, string>(vendorId.ToString(), name), manager.GetSeedValueOfPartners(0));

            // The UTM lists are read from fixed rows, so specific id and name pairs are expected.
            Assert.Contains(new KeyValuePair<string, string>("1", "google"), manager.GetUtmSourceDetails());
            Assert.Contains(new KeyValuePair<string, string>("2", "email"), manager.GetUtmMediumDetails());
            // int.MaxValue serves as a project id that no test creates; an existing project yields
            // the single pair ("1", "1").
            Assert.Empty(manager.isprojectexist(int.MaxValue.ToString()));
            Assert.Equal(new[] { new KeyValuePair<string, string>("1", "1") }, manager.isprojectexist(projectId.ToString()));
        }

        [Fact]
        public void VendorRegisterIsKeptAndSearched()
        {
            VendorMangementManager manager = new VendorMangementManager();
            // Reads the VendorCount of one status from GetVendorCount; Single fails the test if
            // the table has no row, or more than one, for that status.
            Func<string, int> count = status => Convert.ToInt32(manager.GetVendorCount().Rows.Cast<DataRow>()
                .Single(r => (string)r["VendorStatus"] == status)["VendorCount"]);
            // The baseline is taken before registering, because other vendors in the table count
            // too.
            int evaluating = count("Under Evaluation");
            string name = Unique("Register ");
            int id = Register(manager, name, "India,Germany", "Under Evaluation");
            // A second insert with the same name is refused whatever its other fields, so the
            // count rises by exactly one.
            Assert.Equal("Vendor already exists", manager.InsertVendorDetails(name, "", 1, "Active", "", "", "", "", "", "", "", 3));
            Assert.Equal(evaluating + 1, count("Under Evaluation"));
            // The status list is compared in its exact order.
            Assert.Equal(new[] { "Active", "Under Evaluation", "Inactive", "Blacklisted" }, Column(manager.GetStatusList(), "StatusName"));
            Assert.Contains("Germany", Column(manager.GetCountryList(), "CountryName"));

            Assert.Contains(name, Column(manager.GetVendorDetails(), "VendorName"));
            // Substring(9) drops nine characters, the length of "Register ", and the partial
            // search is still expected to return only this vendor.
            Assert.Equal(new[] { name }, Column(manager.SearchVendorDetails(name.Substring(9)), "VendorName"));
            Assert.Contains(name, Column(manager.SearchDetails("Germany"), "VendorName"));
            // France is not among the registered countries "India,Germany", so the country search
            // leaves the vendor out.
            Assert.DoesNotContain(name, Column(manager.SearchDetails("France"), "VendorName"));
            // The two-argument search narrows by name and country together.
            Assert.Equal(new[] { name }, Column(manager.SearchVendorDetails(name, "India"), "VendorName"));
            Assert.Empty(manager.SearchVendorDetails(name, "France").Rows);

            DataRow edit = manager.GetDataonEdit(id).Rows[0];
            Assert.Equal("1 Main Street", edit["VendorAddress"]);
            Assert.Equal("Panel of 1M", edit["Remarks"]);
            Assert.Equal("/docs/e28.pdf", manager.GetDataonEditlink(id).Rows[0]["E28Path"]);
            Assert.Equal("/docs/book.pdf", manager.GetFilepath(id));
            Assert.Equal("/docs/rates.xlsx", manager.GetRatepath(id));
            Assert.Equal("/docs/e28.pdf", manager.GetEpath(id));

            // UpdateVendor takes no file paths, and the book path read next is unchanged; the
            // country is replaced by France.
            Assert.Equal("Vendor details updated successfully", manager.UpdateVendor(id, name, "2 High Street", 1, "Active", "B2B", "CATI", "", "France", 4));
            Assert.Equal("/docs/book.pdf", manager.GetFilepath(id));
            // Other vendors may also be in France, so the result is filtered to this name before
            // expecting exactly one match.
            Assert.Equal(new[] { name }, Column(manager.SearchDetails("France"), "VendorName").Where(n => n == name));
            // UpdateVendorDetails also replaces the three document paths.
            Assert.Equal("Vendor details updated successfully", manager.UpdateVendorDetails(id, name, "2 High Street", 1, "Active", "B2B",
                "CATI", "", "France", "/docs/book2.pdf", "/docs/rates2.xlsx", "/docs/e28b.pdf", 4));
            Assert.Equal("/docs/book2.pdf", manager.GetFilepath(id));
            Assert.Equal("2 High Street", manager.GetDataonEdit(id).Rows[0]["VendorAddress"]);
            // The updates moved the vendor from Under Evaluation to Active, so the count returns
            // to the baseline.
            Assert.Equal(evaluating, count("Under Evaluation"));

            // After deletion a name search finds nothing and a second delete reports the vendor as
            // not found.
            Assert.Equal("Vendor deleted successfully", manager.DeleteVendorDetails(id, 4));
            Assert.Empty(manager.SearchVendorDetails(name).Rows);
            Assert.Equal("Vendor not found", manager.DeleteVendorDetails(id, 4));
        }

        [Fact]
        public void VendorsAreRatedOnProjects()
        {
            VendorMangementManager manager = new VendorMangementManager();
            int first = Register(manager, Unique("Rated "));
            int second = Register(manager, Unique("Rated "));
            int projectId = NewProject().ID, otherProject = NewProject().ID;
            opBAL closure = new opBAL();
            // Cost rows put both vendors on projectId and only the first on otherProject.
            closure.insertVcost(0, projectId, first, 2, "USD", 10, 20, 3, DateTime.Now);
            closure.insertVcost(0, projectId, second, 3, "USD", 10, 30, 3, DateTime.Now);
            closure.insertVcost(0, otherProject, first, 2, "USD", 10, 20, 3, DateTime.Now);
            // Vendor ids are sorted before comparing because the row order is not asserted.
            Assert.Equal(new[] { first, second }, manager.GetVendorList(projectId).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["VendorId"])).OrderBy(v => v));

            Assert.Empty(manager.CheckForRatings(projectId, first).Rows);
            // A rating is kept per project and vendor: a second rating for the same pair is
            // refused, while the same vendor on another project is accepted.
            Assert.Equal("Rating saved successfully", manager.InsertRatings(projectId, first, 4, 3, 5, 4, "Fast", "Pricey", 4, 3));
            Assert.Equal("Vendor already rated for this project", manager.InsertRatings(projectId, first, 1, 1, 1, 1, "", "", 1, 3));
            Assert.Equal("Rating saved successfully", manager.InsertRatings(otherProject, first, 2, 2, 2, 2, "", "Late", 2, 3));
            // The rating comes back as a decimal, hence 4m.
            Assert.Equal(4m, manager.CheckForRatings(projectId, first).Rows[0]["Rating"]);
            Assert.True(Convert.ToBoolean(manager.GetVendorList(projectId).Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["VendorId"]) == first)["IsRated"]));

            // Vendor ids are passed as one comma-separated string, and one row comes back per
            // vendor.
            DataTable info = manager.GetInfoText(first + "," + second);
            DataRow firstInfo = info.Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["VendorId"]) == first);
            Assert.Equal(2, info.Rows.Count);
            Assert.Equal(2, Convert.ToInt32(firstInfo["RatingCount"]));
            // The first vendor's two ratings, 4 on projectId and 2 on otherProject, average to 3
            // with a count of 2; GetVendorDetails shows the same average.
            Assert.Equal(3m, firstInfo["Rating"]);
            // Positive comments come one per rating in the order saved: "Fast", then the empty
            // comment of the second rating.
            Assert.Equal(new[] { "Fast", "" }, Column(manager.GetdetailedRatinglist(first), "PositiveComments"));
            Assert.Equal(3m, manager.GetVendorDetails().Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["ID"]) == first)["Rating"]);
        }
    }
}
