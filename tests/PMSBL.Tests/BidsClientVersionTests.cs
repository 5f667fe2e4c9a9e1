/*
 * Checks ClientVersionManager.GetClientData and the HealthSight RFP import, which saves a bid and
 * mails its client version. The mail fetches its page from ClientPagePath plus the bid id, so
 * SaveClientPage builds a small HTML page from GetClientData's tables and writes it at that path
 * before the mail is sent. MailBodies then reads the delivered messages from the Maildir, decodes
 * their bodies and returns them as text so assertions can match the HTML. Bids are built with the
 * BidsTests helpers.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    /// <summary>
    /// The client version of a bid and its mail. The mail downloads appSettings ClientPagePath + the bid's id; here
    /// that is a file:// URL of a page that the test saves from ClientVersionManager.GetClientData, as the web
    /// application's ClientVersion.aspx shows it.
    /// </summary>
    public class BidsClientVersionTests
    {
        /// <summary>
        /// Logo markup put in the saved page. The mailed body must not contain logoBA.gif, so the
        /// mail step leaves this image out.
        /// </summary>
        const string Logo = "<img src=\"http://203.0.113.7:9393/Images/logoBA.gif\" alt=\"Example Vendor\" width=\"500\" height=\"100\" />";

        static string ClientPageFile(int bidId)
        {
            // ClientPagePath is a file URL prefix. Appending the bid id and taking LocalPath gives
            // the disk path, e.g. a prefix ending in "client/" and bid 42 gives a path ending in
            // "client/42".
            return new Uri(ConfigurationManager.AppSettings["ClientPagePath"] + bidId).LocalPath;
        }

        static void SaveClientPage(int bidId)
        {
            // GetClientData sets the type of study through this ref argument.
            int typeOfStudy = 0;
            DataSet data = new ClientVersionManager().GetClientData(new BidManager().GetUniqueId(bidId), ref typeOfStudy);
            // Table 0 holds the bid header, table 1 the audience rows and table 3 the totals. The
            // opportunity name is HTML-encoded because it is free text.
            StringBuilder html = new StringBuilder("<html><body>" + Logo + "<h1>" + WebUtility.HtmlEncode((string)data.Tables[0].Rows[0]["OppurtunityName"]) + "</h1><table>");
            foreach (DataRow row in data.Tables[1].Rows)
            {
                html.Append("<tr><td>" + row["AudienceSegment"] + "</td><td>" + row["CompletesRequired"] + "</td><td>" + row["CPI"] + "</td></tr>");
            }
            // The download link is written relative. The mailed body carries it as an absolute
            // address, which the import test checks.
            html.Append("</table><p>Grand total " + data.Tables[3].Rows[0]["GrandTotal"] + "</p><a href=\"../../images/download.jpg\">file</a></body></html>");
            string path = ClientPageFile(bidId);
            // CreateDirectory does nothing if the folder already exists, so repeated runs are
            // fine.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, html.ToString());
        }

        /// <summary>The HTML bodies of the messages in the Maildir with this subject.</summary>
        static List<string> MailBodies(string subject)
        {
            List<string> bodies = new List<string>();
            foreach (string file in Directory.GetFiles(MailDir("new")))
            {
                string text = File.ReadAllText(file);
                // Messages are selected by searching the whole file text for the subject.
                if (!text.Contains(subject))
                {
                    continue;
                }
                // Splitting at most once at the first blank line separates the headers from the
                // body and keeps blank lines inside the body intact.
                string[] parts = text.Split(new[] { "\r\n\r\n", "\n\n" }, 2, StringSplitOptions.None);
                string body = parts[1];
                if (Regex.IsMatch(parts[0], "Content-Transfer-Encoding: base64", RegexOptions.IgnoreCase))
                {
                    // Base64 bodies are line-wrapped, so all whitespace is removed before decoding
                    // them as UTF-8.
                    body = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, "\\s", "")));
                }
                else if (Regex.IsMatch(parts[0], "Content-Transfer-Encoding: quoted-printable", RegexOptions.IgnoreCase))
                {
                    // Quoted-printable: soft line breaks ("=" at line end) are joined first, then
                    // each "=XX" hex pair becomes one character, e.g. "=3D" becomes "=".
                    body = Regex.Replace(Regex.Replace(body, "=\r?\n", ""), "=([0-9A-F]{2})", m => ((char)Convert.ToByte(m.Groups[1].Value, 16)).ToString());
                }
                bodies.Add(body);
            }
            return bodies;
        }

        [Fact]
        public void ClientVersionReturnsTheBidAndItsTypeOfStudy()
        {
            BidManager manager = new BidManager();
            // The bid has type of study 2, which GetClientData must report back.
            Bid bid = BidsTests.NewBid(Unique("Client version "), 2);
            int revision = 0;
            int id = BidsTests.NewBidId(manager, bid, ref revision);
            // The template row costs 400 (200 completes at 2.00) and the other cost 100, so the
            // grand total is 500 and the composite CPI is 500 / 200 = 2.5.
            manager.saveBidVendorDataCollectionCosts(bid, BidsTests.Template(), null, false, true, false, ref revision);
            manager.SaveBidOtherCosts(bid, new List<OtherCosts> { new OtherCosts { CostTypeID = 2, TotalCost = 100 } }, false, true, ref revision);

            int typeOfStudy = 0;
            DataSet data = new ClientVersionManager().GetClientData(manager.GetUniqueId(id), ref typeOfStudy);
            Assert.Equal(2, typeOfStudy);
            Assert.Equal(bid.OppurtunityName, data.Tables[0].Rows[0]["OppurtunityName"]);
            Assert.Equal("Adults 18+", data.Tables[1].Rows[0]["AudienceSegment"]);
            Assert.Equal(100m, data.Tables[2].Rows[0]["TotalCost"]);
            Assert.Equal(500m, data.Tables[3].Rows[0]["GrandTotal"]);
            Assert.Equal(2.5m, data.Tables[3].Rows[0]["CompositeCPI"]);

            // typeOfStudy is set to 9 first, to show that an unknown unique id resets it to 0 and
            // returns an empty header table.
            typeOfStudy = 9;
            Assert.Empty(new ClientVersionManager().GetClientData(Guid.NewGuid().ToString(), ref typeOfStudy).Tables[0].Rows);
            Assert.Equal(0, typeOfStudy);
        }

        [Fact]
        public void HealthSightRfpIsImportedAndItsClientVersionMailed()
        {
            MailDir("new");
            BidManager manager = new BidManager();
            int revision = 0;
            // The HS import updates this existing bid, since the details carry its id as BidID.
            int id = BidsTests.NewBidId(manager, BidsTests.NewBid(Unique("HS base ")), ref revision);
            string name = Unique("HS import ");
            // A unique creator address lets the check near the end find the mail sent to this
            // bid's creator.
            string creator = "hs-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@pms.local";
            BidDetails hs = new BidDetails
            {
                BidID = id, OppurtunityName = name, AccountEntityID = 7, TypeOfStudyID = 2, CurrencyID = 1,
                CreatedBy = creator, EmailId = "client@pms.local", BidUniqueId = "HS-" + id, AllowAccessTo = new List<string> { "5", "6" },
                BidAudience = new List<BidAudience> { new BidAudience { AudienceID = 3 } },
                StandardTemplate = new List<StandardTemplate> { new StandardTemplate { MarketID = 1, AudienceId = 3, AudienceSegment = "Oncologists",
                    IR = "20", CompletesRequired = "50", LOIinminutes = "20", CPI = "80", RC = "10", IC = "60", PMfee = "10", TotalCosts = "4000",
                    IsOtherPhysician = true, TableID = 1, IsIncluded = true } },
                BidVendorCost = new List<BidvendorCost> { new BidvendorCost { MarketID = 1, VendorID = 2, CPI = "70", TotalCost = 3500 } },
                OtherCost = new List<OtherCosts> { new OtherCosts { CostTypeID = 3, TotalCost = 250 } },
                BidDocumentLibrary = new List<BidDocumentLibrary> { new BidDocumentLibrary { DocumentsLinkID = 5 } },
                BidRolesAndResponsibility = new List<RolesandResponsibilities> { new RolesandResponsibilities { RolesAndResponsibilitiesid = 2 } }
            };
            // The first import saves the bid; its mail fails (the page is not there yet) and is logged.
            if (File.Exists(ClientPageFile(id)))
            {
                // Any page left by an earlier run is removed, so the first import's mail fails as
                // the comment above says.
                File.Delete(ClientPageFile(id));
            }
            Assert.True(manager.SaveHSRfpDetails(new List<BidDetails> { hs }));
            SaveClientPage(id);
            // The same details are imported a second time once the page exists. Each detail table
            // then still has one row, so a re-import replaces the bid's rows instead of adding to
            // them.
            Assert.True(manager.SaveHSRfpDetails(new List<BidDetails> { hs }));
            // This explicit send adds a second client-version mail, so two bodies carry the
            // subject.
            manager.RFPEmailSend(id, name);

            DataSet details = manager.GetBidDetails(id);
            Assert.Equal(name, details.Tables[0].Rows[0]["OppurtunityName"]);
            // The AllowAccessTo list is stored as the comma-joined "5,6", and the bid is flagged
            // IsHS.
            Assert.Equal("5,6", details.Tables[0].Rows[0]["AllowAccessTo"]);
            Assert.True((bool)details.Tables[0].Rows[0]["IsHS"]);
            // Tables 1 to 6 of GetBidDetails each hold the single row the import gave them.
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, Enumerable.Range(1, 6).Select(t => details.Tables[t].Rows.Count));
            Assert.Equal("4000", details.Tables[2].Rows[0]["TotalCosts"]);
            Assert.Equal(id, Convert.ToInt32(details.Tables[6].Rows[0]["BidID"]));

            List<string> bodies = MailBodies("Client Version - " + name);
            Assert.Equal(2, bodies.Count);
            Assert.Contains("<h1>" + name + "</h1>", bodies[0]);
            Assert.Contains("<td>Oncologists</td><td>50</td><td>80</td>", bodies[0]);
            // The grand total is the template's 4000 plus the other cost of 250, which is 4250.
            Assert.Contains("Grand total 4250", bodies[0]);
            Assert.Contains("href=\"http://127.0.0.1:8080/images/download.jpg\"", bodies[0]);
            Assert.DoesNotContain("logoBA.gif", bodies[0]);
            Assert.Contains(Directory.GetFiles(MailDir("new")),
                f => File.ReadAllText(f).Contains(name) && File.ReadAllText(f).Contains(creator));

            // SaveHSbidfile takes the bid id as a string and stores the file name on the header.
            Assert.True(manager.SaveHSbidfile(id.ToString(), "hs-rfp.xlsx"));
            // Status id 3 reads back as "Won".
            Assert.True(manager.UpdateBidStatus(id, 3));
            DataRow header = manager.GetBidDetails(id).Tables[0].Rows[0];
            Assert.Equal("hs-rfp.xlsx", header["BidFileName"]);
            Assert.Equal("Won", header["BidStatus"]);
        }
    }
}
