/*
 * Integration tests that drive the PMSBL managers against a live database. They cover
 * client-supplied links and IDs, the panel summary counts, external vendor samples, the
 * integration procedures reached through OBRELINManager, and how a project hands out its static
 * and dynamic survey URLs. Each test first builds its own project or campaign through the TestData
 * helpers, passing names through Unique. It then checks what the managers return, both as
 * DataTable rows and as entities. Values that no manager writes are set with raw SQL through the
 * Sql helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using PMSLIB;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    public class ProjectsExternalTests
    {
        [Fact]
        public void ClientLinksAreUploadedOnceAndDownloadedWithTheirUse()
        {
            Project p = NewProject(Unique("Links"));
            ProjectDynamicLinkManager lm = new ProjectDynamicLinkManager();
            // Wraps a batch of URLs into one ProjectDynamicLink whose ProjectDynamicTableType list
            // carries every link of the batch, all tied to project p and created by user 7.
            Func<string[], ProjectDynamicLink> links = urls => new ProjectDynamicLink
            {
                ProjectDynamicTableType = urls.Select(u => new ProjectDynamicLink { ProjectId = p.ID, DynamicLink = u, CreatedBy = 7, CreatedDate = DateTime.Now }).ToList()
            };
            // The first batch holds l1 twice, so two distinct links are saved and the repeated l1
            // is counted as skipped.
            DataRow first = lm.ProjectDynamicLinkLSave(links(new[] { "http://client.example/l1", "http://client.example/l2", "http://client.example/l1" })).Rows[0];
            Assert.Equal(2, Convert.ToInt32(first["Saved"]));
            Assert.Equal(1, Convert.ToInt32(first["Skipped"]));
            // In the second batch l2 is already stored and only l3 is new, so Saved is 1.
            // UnusedLinks is 3 because none of l1, l2 or l3 has been handed to a panelist yet.
            DataRow second = lm.ProjectDynamicLinkLSave(links(new[] { "http://client.example/l2", "http://client.example/l3" })).Rows[0];
            Assert.Equal(1, Convert.ToInt32(second["Saved"]));
            Assert.Equal(3, Convert.ToInt32(second["UnusedLinks"]));

            // Asks for one link for the project's first sample. The download below shows that the
            // link handed out is l1, the first one uploaded.
            string[] handed = new ProjectSampleManager().IdsAndLinkbyCientGet(p.ID, 1, p.ProjectSample[0].ID).Select().Select(r => r["DynamicLink"].ToString()).ToArray();
            int pan = NewPanelists(1)[0];
            // Drawing the panelist with the handed links as IdsOrLinks ties that panelist's unique
            // ID to the link.
            Assert.True(new ProjectSampleManager().PanelistSurveyPanelistSave(new[] { pan }, p.ID, p.ProjectSample[0].ID, 0, "", PortalUrl, "", IdsOrLinks: handed));
            DataTable download = lm.ProjectDynamicLinksDownload(p.ID);
            // The download lists links in upload order, and the duplicate l1 from the first batch
            // does not appear twice.
            Assert.Equal(new[] { "http://client.example/l1", "http://client.example/l2", "http://client.example/l3" }, download.Select().Select(r => r["DynamicLink"].ToString()));
            string uid = download.Rows[0]["UsedByUniqueID"].ToString();
            Assert.True(Convert.ToBoolean(download.Rows[0]["IsUsed"]));
            // The survey URL for the respondent is the used link followed by "/ID=" and their
            // unique ID.
            Assert.Equal("http://client.example/l1/ID=" + uid, new ProjectManager().GETSurveyUrlByUniqueid(uid).Rows[0]["SurveyUrl"]);
            // l2 was not handed out, so it stays unused.
            Assert.False(Convert.ToBoolean(download.Rows[1]["IsUsed"]));
        }

        [Fact]
        public void SurveyAndPendingEarningsPanelSummaries()
        {
            string marketName = Unique("Mkt");
            Assert.True(new MarketManager().SaveMarket(new Market { MarketName = marketName, Country = new Country { ID = 1 }, IsActive = true }));
            int market = new MarketManager().MarketSearchByName(marketName).Single().ID;
            Project p = NewProject(Unique("Sum"), marketId: market);
            // Three panelists are drawn. Two of them enter the survey and only the second one ends
            // with status 3. This gives the expected 3 invites and one each in the SNC and C
            // counts.
            DataRow[] rows = Draw(p.ProjectSample[0], NewPanelists(3));
            Enter(rows[0]);
            Enter(rows[1]);
            End(rows[1]["UniqueID"].ToString(), 3);
            int campaign = NewCampaign("PE summary", market, 5);
            int[] pan = NewPanelists(2);
            // Both panelists are in the first send-out and only pan[1] is in the second, which
            // gives the 2 panelists and 3 invites asserted below.
            new SendOutPECampaignManager().PEAdhocSendOutSave(NewSendOut(campaign), campaign, Ids(pan));
            new SendOutPECampaignManager().PEAdhocSendOutSave(NewSendOut(campaign), campaign, Ids(pan[1]));
            // Sets a separate status for every row of the campaign: pan[0]'s rows get 3, the row
            // whose ID was returned here gets 1, and every other row gets 2.
            int again = new PanelistCampaignManager().PanelistCampaignSave(new PanelistCampaign { PanelistId = pan[1], CampaignId = campaign, IsActive = true }).ID;
            // No manager records a panelist campaign's survey outcome (SurveyStatusId).
            Sql("UPDATE PanelistCampaign SET SurveyStatusId = IF(PanelistId = @p0, 3, IF(ID = @p1, 1, 2)) WHERE CampaignId = @p2", pan[0], again, campaign);

            PanelSummaryManager sum = new PanelSummaryManager();
            SurveyPanelSummary s = sum.SurveyPanelSummaryGet().Single(x => x.ProjectId == p.ID);
            Assert.Equal(p.ProjectName, s.ProjectName);
            Assert.Equal(market, s.MarketId);
            Assert.Equal(3, s.TotalInvites);
            Assert.Equal(1, s.SNC);
            Assert.Equal(1, s.C);
            PEPanelSummary pe = sum.PEPanelSummaryGet().Single(x => x.CampaignId == campaign);
            // Compares the whole summary row at once: the name, 2 panelists, 3 invites and one row
            // in each of the SNC, C and T counts.
            Assert.Equal(new object[] { "PE summary", 2, 3, 1, 1, 1 }, new object[] { pe.CampaignName, pe.PanelistCount, pe.TotalInvites, pe.SNC, pe.C, pe.T });
            // Both summaries report the same market name because the project and the campaign
            // share the market created above.
            Assert.Equal(s.Market, pe.Market);
        }

        [Fact]
        public void ExternalSamplesAndTheEncryptedProjectIdOfARespondent()
        {
            string vendorName = Unique("Cint");
            int vendor = NewVendor(vendorName);
            Project p = NewProject(Unique("Ext"));
            ProjectSample s = p.ProjectSample[0];
            ExternalSampleManager em = new ExternalSampleManager();
            ExternalSample ext = new ExternalSample
            {
                ExternalVendorId = vendor, SampleName = "Cint GB", ProjectId = p.ID, ProjectSampleId = s.ID, IsActive = true, CostPerInterview = 2.5m,
                ExternalVendorCompletesLink = "http://vendor.example/c", clientqualityfail = "http://vendor.example/q", panelduplicatelink = "http://vendor.example/d"
            };
            // The save returns the new sample's ID as a string.
            string id = em.ExternalSampleSave(ext);
            Assert.True(id.ToIntSafe() > 0);
            ext.CostPerInterview = 3m;
            // Saving the same entity again with a changed cost returns the same ID. The Single
            // call below shows that only one row exists and that it holds the new cost of 3.
            Assert.Equal(id, em.ExternalSampleSave(ext));
            DataRow saved = em.ExternalSampleGet(s.ID).Rows.Cast<DataRow>().Single();
            Assert.Equal("http://vendor.example/q", saved["clientqualityfail"]);
            Assert.Equal(vendorName, saved["VendorName"]);
            Assert.Equal(3m, Convert.ToDecimal(saved["CostPerInterview"]));
            // Once a vendor sample is linked to it, the project sample reports IsExternal as the
            // text "Yes".
            Assert.Equal("Yes", new ProjectSampleManager().ProjectSampleGetAll(Filter("ID", s.ID))[0].IsExternal);

            string respondent = Unique("Cint");
            // Records a respondent whose unique ID is the respondent string, with the sample ID in
            // the fifth position of the list.
            new ProjectManager().PanelistSurveySave(new List<string> { respondent, "0", "", "", s.ID.ToString(), "live", "", "", "", "0" });
            // Ends the respondent's survey with status 6.
            End(respondent, 6);
            DataRow details = em.GetExternalVendorSampleDetails(vendor, p.ID).Rows[0];
            Assert.Equal(1, Convert.ToInt32(details["Total"]));
            // For status 6, the URL returned for the respondent is the vendor's clientqualityfail
            // link.
            Assert.Equal("http://vendor.example/q", new ProjectManager().GetUrlForExternalsample(6, respondent));

            string token = new CintManager().GetProjetIdByUniqueId(respondent);
            // The token decrypts to "PID=" followed by the project ID.
            Assert.Equal("PID=" + p.ID, EncryptedQueryString.Decrypt(token));
            // Both managers return the same token for the same respondent.
            Assert.Equal(token, OBRELINManager.GetProjetIdByUniqueId(respondent));
        }

        [Fact]
        public void IntegrationRunsItsNamedProceduresAndCreatesAPartnersProject()
        {
            Project p = NewProject(Unique("Api"));
            int sample = p.ProjectSample[0].ID;
            // Shorthand for building the name/value pairs that become procedure parameters.
            Func<string, string, KeyValuePair<string, string>> kv = (k, v) => new KeyValuePair<string, string>(k, v);
            // ExecuteQuery runs the named procedure with string parameters and returns true. The
            // row it saves is read back through FetchIntegration_APIListDB.
            Assert.True(OBRELINManager.ExecuteQuery("dbo.API_ApilistSave", new List<KeyValuePair<string, string>> { kv("@SampleId", sample.ToString()), kv("@Url", "http://partner.example/api"), kv("@ApilistId", "4") }));
            Integration_Apilist api = OBRELINManager.FetchIntegration_APIListDB(sample).Single();
            Assert.Equal(new object[] { sample, "http://partner.example/api", 4 }, new object[] { api.SampleId, api.Url, api.ApilistId });

            string zip = Unique("feed") + ".zip";
            Assert.True(OBRELINManager.SaveIntegrationInputInfo(zip, "/tmp/in/" + zip));
            List<KeyValuePair<string, string>> byZip = new List<KeyValuePair<string, string>> { kv("@InputZipFileName", zip) };
            Integration_InputInfo info = OBRELINManager.GetEntityFromProcedure<Integration_InputInfo>("dbo.API_IntegrationInputInfoGet", byZip);
            Assert.Equal("/tmp/in/" + zip, info.ExtractFilePath);
            Assert.False(info.IsProceed);
            Assert.Single(OBRELINManager.GetListFromProcedure<Integration_InputInfo>("dbo.API_IntegrationInputInfoGet", byZip));
            // Counts pending inputs from the new row's ID, so only this row is counted.
            Assert.Equal(1, OBRELINManager.ExecuteQueryForIntegerOutput("dbo.API_IntegrationInputPendingCount", new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("@MinID", info.ID) }));
            // The proceed procedure returns the file path through its @ExtractFilePath output
            // parameter, and afterwards the row reads as proceeded.
            Assert.Equal("/tmp/in/" + zip, OBRELINManager.GetOutputValueFromProcedure("dbo.API_IntegrationInputProceed", byZip, "@ExtractFilePath"));
            Assert.True(Convert.ToBoolean(OBRELINManager.GetDataTableFromProcedure("dbo.API_IntegrationInputInfoGet", byZip).Rows[0]["IsProceed"]));
            // ExecuteScalar also accepts a procedure name without the dbo prefix, and it returns
            // the project ID of a drawn respondent as a string.
            Assert.Equal(p.ID.ToString(), OBRELINManager.ExecuteScalar("API_GetProjectIdByUniqueId", new List<KeyValuePair<string, string>> { kv("@UniqueId", Draw(p.ProjectSample[0], NewPanelists(1))[0]["UniqueID"].ToString()) }));
            Assert.Equal("http://127.0.0.1:8080/Survey/ID=<#uniqueid#>.aspx", OBRELINManager.GetPanelStationUrl());
            // The key lookup ignores the spaces around " ClientId " and the difference in case
            // from "clientid".
            Assert.Equal("42", OBRELINManager.GetValueFromKey(new List<Integration_Configuration> { new Integration_Configuration { KeyName = " ClientId ", KeyValue = "42" } }, "clientid"));
            // When the key is missing from the market configuration, the result is an empty
            // string, not null.
            Assert.Equal("", OBRELINManager.GetValueFromKey_MarketConfig(new List<Integration_MarketConfiguration> { new Integration_MarketConfiguration { KeyName = "Currency", KeyValue = "GBP" } }, "Locale"));

            DataTable feed = new DataTable();
            feed.Columns.Add("PartnerPanelistId", typeof(string));
            feed.Columns.Add("Points", typeof(int));
            feed.Rows.Add("pp-1", 10);
            feed.Rows.Add("pp-2", 20);
            string client = Unique("Client");
            // Each row of the feed is stored under the client ID, with its cells written as text
            // in array form. For example, ("pp-1", 10) is stored as ["pp-1", 10].
            new OBRELINManager().SaveCompleteFeed(client, feed, "Update", "dbo.API_SavePartnerFeed");
            DataTable stored = OBRELINManager.GetDataTableFromProcedure("dbo.API_PartnerFeedGet", new List<KeyValuePair<string, string>> { kv("@ClientID", client) });
            Assert.Equal(new[] { "[\"pp-1\", 10]", "[\"pp-2\", 20]" }, stored.Select().Select(r => r["RowData"].ToString()));

            string name = Unique("Partner");
            Project partner = new Project { ProjectName = name, MarketId = 3, IsActive = true, CreatedBy = 7,
                ProjectSample = new List<ProjectSample> { new ProjectSample { SampleName = name + "-S", NumberNeeded = 5, IsActive = true } } };
            // AddProject writes the new ID back into the partner object it was given.
            new OBRELINManager().AddProject(partner, "dbo.API_ProjectSave");
            Assert.True(partner.ID > 0);
            Project created = new ProjectManager().ProjectGetByID(partner.ID);
            // The created project has StepID 3 and StatusID 2, and its single sample keeps its
            // name.
            Assert.Equal(new object[] { name, 3, 2 }, new object[] { created.ProjectName, created.StepID, created.StatusID });
            Assert.Equal(name + "-S", created.ProjectSample.Single().SampleName);
        }

        [Fact]
        public void StaticAndDynamicSurveyUrlsOfAProject()
        {
            Project p = NewProject(Unique("Url"));
            // Sets the project's static client URL, which is read back below.
            new ProjectManager().UpdateClientSurveyURL(p.ID, "http://client.example/static");
            // Uploads three links, each with its own client ID from D1 to D3.
            new ProjectDynamicLinkManager().ProjectDynamicLinkLSave(new ProjectDynamicLink { ProjectDynamicTableType = new List<ProjectDynamicLink> {
                new ProjectDynamicLink { ProjectId = p.ID, DynamicLink = "http://client.example/d1", IDsLinkByClient = "D1", CreatedDate = DateTime.Now },
                new ProjectDynamicLink { ProjectId = p.ID, DynamicLink = "http://client.example/d2", IDsLinkByClient = "D2", CreatedDate = DateTime.Now },
                new ProjectDynamicLink { ProjectId = p.ID, DynamicLink = "http://client.example/d3", IDsLinkByClient = "D3", CreatedDate = DateTime.Now } } });
            SettingsManager sm = new SettingsManager();
            Assert.Equal("http://client.example/static", sm.StaticUrlGet(p.ID, p.ProjectSample[0].ID));
            // A project ID of 0 still finds the static URL through the sample ID.
            Assert.Equal("http://client.example/static", sm.StaticUrlGet(0, p.ProjectSample[0].ID));
            // A static lookup returns the URL with the word "static" and does not use up any
            // dynamic link.
            Assert.Equal(new[] { "http://client.example/static", "static" }, sm.StaticorDynamicUrlGetExtension(p.ID, "static"));
            // Each dynamic lookup takes the next unused link: d1 here, then d2 and d3 in the calls
            // that follow.
            Assert.Equal(new[] { "http://client.example/d1", "D1" }, sm.StaticorDynamicUrlGetExtension(p.ID, "dynamic"));
            Assert.Equal(new[] { "http://client.example/d2" }, sm.StaticorDynamicUrlGet_1(p.ID, "dynamic"));
            Assert.Equal("http://client.example/d3", sm.StaticorDynamicUrlGetNew(p.ID, "dynamic"));
            // Once all three links are used, the lookup returns an empty string.
            Assert.Equal("", sm.StaticorDynamicUrlGetNew(p.ID, "dynamic"));
            // Every link taken by the three lookups is now marked as used.
            Assert.Equal(3, new ProjectDynamicLinkManager().ProjectDynamicLinksDownload(p.ID).Select("IsUsed = true").Length);
        }
    }
}
