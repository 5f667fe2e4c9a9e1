/*
 * Exercises the e-mail template manager and its neighbours. The tests cover saving and deleting,
 * finding templates by category, market, sample and campaign, the per-market points-expiry and
 * redemption lookups, category upkeep, writing and deleting HTML body files, and template events.
 * NewTemplate is the shared fixture, also called from EmailsRecordTests. Because EmailTemplateSave
 * returns only a bool, NewTemplate saves under a Unique name and reads the row back by that name
 * to learn its ID. The lookup tests assert exact ID sequences, so they depend on the order the
 * managers return rows and on Unique categories keeping other tests' templates out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.EmailsSupport;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    public class EmailsTemplateTests
    {
        /// <summary>
        /// With no arguments the template is saved with no category and no market. The HTML and
        /// text bodies both carry the #ToName# placeholder.
        /// </summary>
        internal static EmailTemplate NewTemplate(string category = null, int? marketId = null)
        {
            string name = Unique("Template ");
            EmailTemplateManager manager = new EmailTemplateManager();
            Assert.True(manager.EmailTemplateSave(new EmailTemplate
            {
                TemplateName = name, Sender = "panel@pms.local", Subject = "Subject of " + name,
                Content = "<p>Dear #ToName#, " + name + "</p>", TextContent = "Dear #ToName#", Category = category,
                MarketId = marketId, IsActive = true
            }));
            // Single fails the caller's test if the unique name matched no row or more than one.
            return manager.GetEmailTemplate(Filter("TemplateName", name)).Single();
        }

        [Fact]
        public void TemplatesAreSavedReadUpdatedAndDeleted()
        {
            EmailTemplateManager manager = new EmailTemplateManager();
            EmailTemplate template = NewTemplate();
            Assert.Equal("panel@pms.local", template.Sender);
            Assert.Contains(manager.GetEmailTemplate(), t => t.ID == template.ID);

            template.Subject = "Changed";
            Assert.True(manager.EmailTemplateSave(template));
            var byId = Filter("ID", template.ID);
            Assert.Equal("Changed", manager.GetEmailTemplate(byId).Single().Subject);

            Assert.True(manager.EmailTemplateDelete(template.ID));
            // After the delete, a filtered GetEmailTemplate returns null rather than an empty list
            // when nothing matches.
            Assert.Null(manager.GetEmailTemplate(byId));
        }

        [Fact]
        public void TemplatesAreFoundByCategoryAndMarket()
        {
            EmailTemplateManager manager = new EmailTemplateManager();
            string category = Unique("Category ");
            int market = NewMarket().ID, other = NewMarket().ID;
            EmailTemplate inMarket = NewTemplate(category, market), otherMarket = NewTemplate(category, other), otherCategory = NewTemplate(Unique("Other "), market);

            // A category-only lookup returns both templates of the category across markets, in
            // creation order; otherCategory is left out.
            Assert.Equal(new[] { inMarket.ID, otherMarket.ID }, manager.GetEmailTemplateCategoryWise(category).Select(t => t.ID));
            Assert.Equal(new[] { inMarket.ID }, manager.GetEmailTemplateCategoryandMarketWise(category, market).Select(t => t.ID));
            // With no market given, the category-and-market lookup falls back to the category
            // alone and returns the same two rows; the lookup at 192 behaves the same way.
            Assert.Equal(2, manager.GetEmailTemplateCategoryandMarketWise(category).Count);
            // A market-only lookup returns the market's two templates across categories, excluding
            // otherMarket.
            Assert.Equal(new[] { inMarket.ID, otherCategory.ID }, manager.GetEmailTemplateMarketWise(market).Select(t => t.ID));
            Assert.Equal(new[] { otherMarket.ID }, manager.GetEmailTemplateCategoryMarketWise(category, other).Select(t => t.ID));
            Assert.Equal(2, manager.GetEmailTemplateCategoryMarketWise(category).Count);
        }

        [Fact]
        public void TemplatesOfASampleAndOfACampaign()
        {
            EmailTemplateManager manager = new EmailTemplateManager();
            Project p = NewProject();
            int sample = p.ProjectSample[0].ID, project = p.ID, campaign = NewCampaign(Unique("Campaign "), 2, 5);
            EmailTemplate linked = NewTemplate(), mailed = NewTemplate(), campaignTemplate = NewTemplate();
            manager.SampleEmailTemplateSave(sample, linked.ID);
            // Linking the same template to the sample twice must still leave a single link, as the
            // Single at 209 checks.
            manager.SampleEmailTemplateSave(sample, linked.ID);
            EmailManager emails = new EmailManager();
            // mailed is never linked to the sample but is used by an Emails row of it. The lookup
            // at 210 returns both linked and mailed, so it draws on links and on send-outs alike.
            emails.EmailSave(new Emails { Name = Unique("Invite "), Subject = "S", ProjectID = project, SampleId = sample, TemplateId = mailed.ID, IsActive = true });
            emails.EmailSave(new Emails { Name = Unique("Send-out "), Subject = "S", CampaignId = campaign, TemplateId = campaignTemplate.ID, IsActive = true });

            DataTable links = manager.GetEmailtemplateSampleWise(sample);
            Assert.Equal(linked.TemplateName, links.Rows.Cast<DataRow>().Single()["TemplateName"]);
            Assert.Equal(new[] { linked.ID, mailed.ID }, manager.GetEmailTemplateCategorySampleWise(0, sample).Select(t => t.ID));
            // Given the project alone, the lookup finds the same two templates. For IDs that are
            // assumed to have no rows (+100), it returns null rather than an empty list.
            Assert.Equal(new[] { linked.ID, mailed.ID }, manager.GetEmailTemplateCategorySampleWise(project).Select(t => t.ID));
            Assert.Null(manager.GetEmailTemplateCategorySampleWise(project + 100, sample + 100));
            // Only campaignTemplate is returned, because it is the template of the Emails row
            // saved with this CampaignId.
            Assert.Equal(new[] { campaignTemplate.ID }, manager.GetEmailTemplateCategoryCampaignWise(campaign).Select(t => t.ID));
        }

        [Fact]
        public void PointsExpiryAndRedemptionTemplatesPerMarket()
        {
            EmailTemplateManager manager = new EmailTemplateManager();
            int india = NewMarket(name: "India").ID;
            EmailTemplate expiry = NewTemplate("Points Expiry", india), redemption = NewTemplate("Redemption", india), global = NewTemplate("Redemption");

            Assert.Equal(expiry.Subject, manager.GetEmailtemplatePointsExpiry(expiry.TemplateName).Rows[0]["Subject"]);
            // The market-keyed expiry lookup returns only the Points Expiry template of India, not
            // its Redemption template. The India-specific name lookup finds the template, while
            // the Brazil one returns no rows for the same name.
            Assert.Equal(expiry.ID, Convert.ToInt32(manager.GetEmailtemplatePointsExpirynew(india).Rows.Cast<DataRow>().Single()["ID"]));
            Assert.Equal(expiry.ID, Convert.ToInt32(manager.GetEmailtemplatePointsExpiryIndia(expiry.TemplateName).Rows[0]["ID"]));
            Assert.Equal(0, manager.GetEmailtemplatePointsExpiryBrazil(expiry.TemplateName).Rows.Count);

            // These keys carry an @ prefix, unlike the column-name keys passed to Filter
            // elsewhere. The market's own redemption template comes first, and the template saved
            // with no market is included as well. Adding @TemplateName narrows the result to that
            // one template.
            List<EmailTemplate> forIndia = manager.GetEmailTemplateForRedemption(Filter("@MarketId", india));
            Assert.Equal(redemption.ID, forIndia[0].ID);
            Assert.Contains(forIndia, t => t.ID == global.ID);
            Assert.Equal(new[] { global.ID }, manager.GetEmailTemplateForRedemption(Params("@MarketId", india, "@TemplateName", global.TemplateName)).Select(t => t.ID));
        }

        [Fact]
        public void CategoriesAreSavedListedAndDeletedAndPortalsListed()
        {
            EmailTemplateManager manager = new EmailTemplateManager();
            string category = Unique("Category ");
            Assert.True(manager.EmailTemplateCategorySave(0, category));
            // Saving a second category with an existing name under ID 0 returns false. A rename by
            // ID succeeds, while saving to the ID of a deleted category at 245 returns false.
            Assert.False(manager.EmailTemplateCategorySave(0, category));
            int id = manager.EmailTemplateCategoryGet().Rows.Cast<DataRow>().Where(r => (string)r["Category"] == category).Select(r => Convert.ToInt32(r["ID"])).Single();
            Assert.True(manager.EmailTemplateCategorySave(id, category + " renamed"));
            Assert.True(manager.DeleteCategory(id));
            Assert.DoesNotContain(manager.EmailTemplateCategoryGet().Rows.Cast<DataRow>(), r => Convert.ToInt32(r["ID"]) == id);
            Assert.False(manager.EmailTemplateCategorySave(id, category));
            // GetPortalName is expected to list exactly two portal names, in this order.
            Assert.Equal(new[] { "PanelStation", "InterlApp" }, manager.GetPortalName().Rows.Cast<DataRow>().Select(r => (string)r["PortalName"]));
        }

        [Fact]
        public void TemplateBodyFilesAreWrittenAndDeleted()
        {
            EmailTemplateManager manager = new EmailTemplateManager();
            string folder = HtmlFolder();
            EmailTemplate template = NewTemplate();
            // The body file is named after the template with its spaces removed, plus .html,
            // inside HtmlFolder.
            string byName = Path.Combine(folder, template.TemplateName.Replace(" ", "") + ".html");
            Assert.True(manager.GenerateEmailTemplate(template.ID));
            // A second generation also returns true, so an existing file is overwritten rather
            // than refused.
            Assert.True(manager.GenerateEmailTemplate(template.ID));
            Assert.Equal(template.Content, File.ReadAllText(byName));
            string guid = Guid.NewGuid().ToString();
            Assert.True(manager.GenerateEmailTemplate(template.ID, guid));
            Assert.Equal(template.Content, File.ReadAllText(Path.Combine(folder, guid + ".html")));
            // The string overload writes the given HTML under the guid name and overwrites the
            // file written at 260.
            Assert.True(manager.GenerateEmailTemplate(guid, "<p>own</p>"));
            Assert.Equal("<p>own</p>", File.ReadAllText(Path.Combine(folder, guid + ".html")));
            Assert.True(manager.DeleteGeneratedTemplate(template.TemplateName));
            Assert.False(File.Exists(byName));
            // Deleting by name returns false once the file is gone. Files written under a guid are
            // not removed by this call.
            Assert.False(manager.DeleteGeneratedTemplate(template.TemplateName));
        }

        [Fact]
        public void TemplateEventsAreSavedAndRead()
        {
            EmailTemplate template = NewTemplate();
            string eventName = Unique("Panelist joined ");
            EmailTemplateEvent saved = new EmailTemplateEventManager().Save(new EmailTemplateEvent { EventName = eventName, TableName = "Panelist", TemplateId = template.ID, IsActive = true });
            Assert.NotEqual(0, saved.ID);
            EmailTemplateEventManager manager = new EmailTemplateEventManager();
            Assert.Equal(template.ID, manager.GetEmailTemplateEvent(Filter("EventName", eventName)).Single().TemplateId);
            Assert.Contains(manager.GetEmailTemplateEvent(), e => e.ID == saved.ID);
            saved.TemplateId = 0;
            // Saving with TemplateId 0 keeps 0 on the returned entity instead of restoring the
            // earlier template.
            Assert.Equal(0, manager.Save(saved).TemplateId);
        }
    }
}
