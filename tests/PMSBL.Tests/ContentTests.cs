/*
 * Runs the panel site content managers against the database: static pages per market and language,
 * static content through the generic Save and Get, catalogue items, header and footer styles per
 * market, FAQ categories and FAQs with a mailed answer, and the terms and conditions list. Each
 * test makes a new market and unique names, then filters its reads by them so only its own rows
 * come back. Translations are saved with the first page's ID as ParentID, and the page lookups and
 * delete act on that page together with its translations.
 */
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    /// <summary>
    /// Panel site content: pages per market and language, static content, the rewards catalogue,
    /// header and footer styles, FAQs with their mail, terms and conditions. Countries 1 (United
    /// Kingdom) and 2 (India), languages 1 (English) and 2 (Hindi) and the terms and conditions are
    /// starting rows (db/data.sql).
    /// </summary>
    public class ContentTests
    {
        [Fact]
        public void PagesAreSavedPerMarketAndLanguageAndReadWithTheirMarketAndCountry()
        {
            // The market is made in country 2, India, and the page's market must report that
            // country.
            Market market = NewMarket(2);
            StaticPagesManager manager = new StaticPagesManager();
            string name = Unique("About ");
            Assert.True(manager.SaveStaticPages(new StaticPages { PageName = name, PageContent = "<p>About us</p>", LanguageId = 1, Market = new Market { ID = market.ID }, IsActive = true }));
            // A market page has its Market filled in together with its country, Country null and
            // ParentID 0; IsActive true shows as Display "Yes".
            StaticPages page = manager.GetStaticPages(Filter("MarketID", market.ID)).Single();
            Assert.Equal(market.MarketName, page.Market.MarketName);
            Assert.Equal("India", page.Market.Country.CountryName);
            Assert.Null(page.Country);
            Assert.Equal(0, page.ParentID);
            Assert.Equal("English", page.LanguageName);
            Assert.Equal("en-GB", page.LanguageCulture);
            Assert.Equal("Yes", page.Display);

            // The Hindi version points to the English page through ParentID.
            Assert.True(manager.SaveStaticPages(new StaticPages { ParentID = page.ID, PageName = name, PageContent = "<p>Hamare bare mein</p>", LanguageId = 2, Market = new Market { ID = market.ID }, IsActive = true }));
            page.PageContent = "<p>About the panel</p>";
            // The read-back page keeps its ID, so saving it updates the English page instead of
            // adding a third one.
            Assert.True(manager.SaveStaticPages(page));
            StaticPages[] pages = manager.GetStaticPages(Filter("MarketID", market.ID)).ToArray();
            // The pages come back English first, then Hindi.
            Assert.Equal(new[] { "<p>About the panel</p>", "<p>Hamare bare mein</p>" }, pages.Select(p => p.PageContent));
            Assert.Equal(new[] { "English", "Hindi" }, pages.Select(p => p.LanguageName));
            // Only top-level pages count as parents, so the translation is left out.
            Assert.Contains(manager.ParentStaticPagesGet(), p => p.ID == page.ID);
            Assert.DoesNotContain(manager.ParentStaticPagesGet(), p => p.ID == pages[1].ID);

            string countryPageName = Unique("Privacy ");
            // A page tied to a country rather than a market is saved inactive, so it reads back
            // with Market null and Display "No" and is left out of the portal list.
            Assert.True(manager.SaveStaticPages(new StaticPages { PageName = countryPageName, PageContent = "draft", LanguageId = 1, Country = new Country { ID = 1 }, IsActive = false }));
            StaticPages countryPage = manager.StaticPagesGet().Single(p => p.PageName == countryPageName);
            Assert.Equal("United Kingdom", countryPage.Country.CountryName);
            Assert.Null(countryPage.Market);
            Assert.Equal("No", countryPage.Display);
            Assert.DoesNotContain(manager.StaticPagesGetPortal(), p => p.ID == countryPage.ID);
            Assert.Contains(manager.StaticPagesGetPortal(), p => p.ID == page.ID);
        }

        [Fact]
        public void PortalFindsAPageByNameOrIdInEachLanguageAndDeleteRemovesItsTranslations()
        {
            Market market = NewMarket();
            StaticPagesManager manager = new StaticPagesManager();
            string name = Unique("Rewards ");
            Assert.True(manager.SaveStaticPages(new StaticPages { PageName = name, PageContent = "Rewards", LanguageId = 1, Market = new Market { ID = market.ID }, IsActive = true }));
            // The English page's ID becomes the ParentID of its translation.
            int pageId = manager.GetStaticPages(Filter("MarketID", market.ID)).Single().ID;
            Assert.True(manager.SaveStaticPages(new StaticPages { ParentID = pageId, PageName = name, PageContent = "Puraskar", LanguageId = 2, Market = new Market { ID = market.ID }, IsActive = true }));

            // The market and page name are passed as strings; every language version comes back,
            // and another market gets none.
            Assert.Equal(new[] { "Rewards", "Puraskar" }, manager.StaticPagesByPageName(market.ID.ToString(), name).Select(p => p.PageContent));
            Assert.Equal(new[] { 1, 2 }, manager.StaticPagesByID(market.ID.ToString(), pageId.ToString()).Select(p => p.LanguageId));
            Assert.Empty(manager.StaticPagesByPageName(NewMarket().ID.ToString(), name));

            // Deleting the parent takes its translation with it: the market lookup gives null and
            // the by-id lookup an empty list.
            Assert.True(manager.StaticPagesDelete(pageId));
            Assert.Null(manager.GetStaticPages(Filter("MarketID", market.ID)));
            Assert.Empty(manager.StaticPagesByID(market.ID.ToString(), pageId.ToString()));
        }

        [Fact]
        public void StaticContentIsSavedAndReadThroughTheInheritedMethods()
        {
            Market market = NewMarket();
            PSStaticContentManager manager = new PSStaticContentManager();
            // Save returns the stored content with its new ID, and saving it again with that ID
            // updates it.
            PSStaticContent content = manager.Save(new PSStaticContent { MarketId = market.ID, LanguageId = 1, ContentName = Unique("Welcome "), Content = "Welcome", IsActive = true });
            Assert.NotEqual(0, content.ID);
            content.Content = "Welcome back";
            manager.Save(content);
            Assert.Equal("Welcome back", manager.Get(content.ID).Content);
            Assert.Equal(content.ContentName, manager.Get(Filter("MarketId", market.ID)).Single().ContentName);
        }

        [Fact]
        public void CatalogueItemsAreSavedListedAndDeleted()
        {
            Market market = NewMarket();
            PSCatalogueManager manager = new PSCatalogueManager();
            string name = Unique("Voucher ");
            Assert.True(manager.SavePSCatalog(new PSCatalog { ItemName = name, Description = "Shopping voucher", Points = 250, MarketId = market.ID, IsActive = true }));
            PSCatalog item = manager.PSCatalogGet(Filter("MarketId", market.ID)).Single();
            Assert.Equal(market.MarketName, item.MarketName);
            Assert.Equal(250, item.Points);
            // A search by item name finds the same item, which carries the market's name.
            Assert.Equal(item.ID, manager.PSCatalogValueGet(new PSCatalog { ItemName = name }).Single().ID);
            Assert.Contains(manager.PSCatalogAllGet(), c => c.ID == item.ID);

            item.Points = 300;
            Assert.True(manager.SavePSCatalog(item));
            // The item's ID makes the save an update, and the new points are read back.
            Assert.Equal(300, manager.PSCatalogValueGet(item.ID).Points);

            Assert.True(manager.PSCatalogDelete(item));
            Assert.Null(manager.PSCatalogValueGet(item.ID));
            // The ?? keeps the assertion working if the list comes back null.
            Assert.DoesNotContain(manager.PSCatalogAllGet() ?? new System.Collections.Generic.List<PSCatalog>(), c => c.ID == item.ID);
        }

        [Fact]
        public void EachMarketHasOneHeaderAndFooterStyle()
        {
            Market market = NewMarket();
            StyleManager manager = new StyleManager();
            Assert.True(manager.SaveStyle(new PSStyle { MarketID = market.ID, HeaderFilePath = "~/Styles/header.html", FooterFilePath = "~/Styles/footer.html" }));
            // A second save for the same market replaces the first, leaving one style with the
            // newer header.
            Assert.True(manager.SaveStyle(new PSStyle { MarketID = market.ID, HeaderFilePath = "~/Styles/header2.html", FooterFilePath = "~/Styles/footer.html" }));
            PSStyle style = manager.StyleGet(market.ID).Single();
            Assert.Equal("~/Styles/header2.html", style.HeaderFilePath);
            Assert.Equal("~/Styles/footer.html", style.FooterFilePath);
            Assert.Contains(manager.StyleGet(), s => s.MarketID == market.ID);
            Assert.Contains(manager.MarketThemeGet(), m => m.ID == market.ID && m.MarketName == market.MarketName);

            // The market id is passed as a string; afterwards the market is also gone from
            // MarketThemeGet.
            Assert.True(manager.DeleteStyle(market.ID.ToString()));
            Assert.Empty(manager.StyleGet(market.ID));
            Assert.DoesNotContain(manager.MarketThemeGet(), m => m.ID == market.ID);
        }

        [Fact]
        public void FaqsAreSavedByCategoryAndAnAnswerIsMailed()
        {
            Market market = NewMarket();
            FAQCategoryManager categories = new FAQCategoryManager();
            FAQCategory category = categories.Save(new FAQCategory { Category = Unique("Points "), LanguageId = 1, IsActive = true });
            Assert.NotEqual(0, category.ID);
            Assert.Contains(categories.GetFAQCategoy(), c => c.ID == category.ID && c.Category == category.Category);
            Assert.Contains(categories.GetFAQCategoy(Filter("LanguageId", 1)), c => c.ID == category.ID);

            FAQManager faqs = new FAQManager();
            // FAQ ids are shorts, so the category and market ids are cast.
            FAQ faq = faqs.Save(new FAQ { FAQCategoryId = (short)category.ID, MarketId = (short)market.ID, LanguageId = 1, Question = "How do I redeem my points?", Answer = "Choose a reward.", IsActive = true });
            Assert.NotEqual(0, faq.ID);
            FAQ read = faqs.GetFAQ(Filter("FAQCategoryId", category.ID)).Single();
            Assert.Equal("How do I redeem my points?", read.Question);
            Assert.Equal(market.ID, read.MarketId);
            read.Answer = "Choose a reward in the catalogue.";
            faqs.Save(read);
            // FAQGet by category returns one row that carries the category's name next to the
            // updated answer.
            DataTable table = faqs.FAQGet(category.ID);
            Assert.Equal("Choose a reward in the catalogue.", table.Rows.Cast<DataRow>().Single()["Answer"]);
            Assert.Equal(category.Category, table.Rows[0]["Category"]);

            // What the program does at its start: the shared mail settings come from the settings.
            new SettingsManager().GetSettings();
            MailDir("new");
            string subject = Unique("FAQ ");
            // The unique subject lets Message find this mail, and the body carries the updated
            // answer.
            Assert.True(new EmailManager().SendFAQMail("panelist@pms.local", subject, read.Question + " " + read.Answer, "helpdesk@pms.local"));
            Assert.Contains("Choose a reward in the catalogue.", Message(subject));
        }

        [Fact]
        public void TermsAndConditionsAreListed()
        {
            // Relies on the starting terms row with ID 1.
            Assert.Contains(new TermsandConditionsManager().LoadTermsandConditions(), t => t.ID == 1 && t.Title == "Standard terms" && t.Description.Contains("30 days"));
        }
    }
}
