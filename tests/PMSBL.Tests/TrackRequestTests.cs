/*
 * Each test seeds its own rows through the TestData helpers and the managers, requests URLs from
 * the running web host over HTTP, and then reads the database again through the same managers to
 * see what the host recorded. Get hands back error responses instead of throwing, so the status
 * can be asserted. AssertImage compares the served body with the image file found from
 * RepositoryRoot.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using PMSBL.Manager;
using PMSLIB;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    /// <summary>
    /// The HTTP module TrackRequest through the running web host (./start: nginx on 127.0.0.1:8080 in
    /// front of fastcgi-mono-server4 with web/), which shares the test's database.
    /// </summary>
    public class TrackRequestTests
    {
        static HttpWebResponse Get(string pathAndQuery)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:8080" + pathAndQuery);
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // A 404 or 500 comes back as a WebException that carries the response, so it is
                // returned and the caller checks its status. A failure with no response, such as a
                // refused connection, still throws.
                return (HttpWebResponse)ex.Response;
            }
        }

        static void AssertImage(string pathAndQuery)
        {
            using (HttpWebResponse response = Get(pathAndQuery))
            using (MemoryStream body = new MemoryStream())
            {
                // The body is read in full before the status is asserted, so the byte comparison
                // below uses the whole download.
                response.GetResponseStream().CopyTo(body);
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("image/jpg", response.ContentType);
                Assert.Equal(File.ReadAllBytes(Path.Combine(RepositoryRoot, "web", "images", "download.jpg")), body.ToArray());
            }
        }

        static string RepositoryRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up from the test binaries' directory until one holds PMSBL.csproj.
                while (!File.Exists(Path.Combine(dir, "PMSBL.csproj")))
                {
                    // Trimming first stops GetDirectoryName from returning the same folder, for
                    // example "/r/bin/Debug/" becomes "/r/bin/Debug", which then gives "/r/bin".
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                }
                return dir;
            }
        }

        [Fact]
        public void ImageKeyRecordsTheOpenOfItsSendOutAndAnyOtherKeyOnlyGetsTheImage()
        {
            string tag = Unique("Track-");
            int market = NewMarket().ID;
            int recruitment = NewCampaign(tag + "-rec", market, 1);
            int pe = NewCampaign(tag + "-pe", market, 5);
            int p1 = Register(tag + "-1@pms.local", recruitment).Panelist, p2 = Register(tag + "-2@pms.local", recruitment).Panelist;
            SendOutPECampaignManager manager = new SendOutPECampaignManager();
            int sendOut = manager.SendOutSave(pe, 7, 0);
            DataTable chosen = manager.PEAdhocSendOutSave(sendOut, pe, Ids(p1, p2));
            // The test expects the first row to belong to p1 and the second to p2, which the
            // assertion at the end relies on.
            int[] panelistCampaigns = chosen.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["PanelistCampaignID"])).ToArray();

            AssertImage("/images/not-a-key.aspx");
            // The key is valid but its name is SampleID, not PanelistCampaignID, so the image is
            // served and no open is recorded.
            AssertImage("/images/" + EncryptedQueryString.Encrypt("SampleID=" + panelistCampaigns[1]) + ".aspx");
            Assert.Empty(manager.SendOutPanelistListGet(pe, sendOut).Rows.Cast<DataRow>().Where(r => Convert.ToBoolean(r["IsEmailOpened"])));

            AssertImage("/images/" + EncryptedQueryString.Encrypt("PanelistCampaignID=" + panelistCampaigns[0]) + ".aspx");
            Assert.Equal(new[] { p1 }, manager.SendOutPanelistListGet(pe, sendOut).Rows.Cast<DataRow>()
                .Where(r => Convert.ToBoolean(r["IsEmailOpened"])).Select(r => Convert.ToInt32(r["PanelistID"])));
        }

        [Fact]
        public void SurveyLinkRecordsTheOpenOfItsSurveyMail()
        {
            DataRow[] invited = Draw(NewProject(Unique("Track")).ProjectSample[0], NewPanelists(2));
            // Only the path and query are kept, so the invite link is sent to the local host.
            // Close releases the connection, because the body is not needed.
            Get(new Uri(invited[0]["PanelStationUrl"].ToString()).PathAndQuery).Close();

            ProjectManager projects = new ProjectManager();
            Assert.True(Convert.ToBoolean(projects.GetSurveySatus(invited[0]["UniqueID"].ToString()).Rows[0]["IsEmailOpened"]));
            Assert.False(Convert.ToBoolean(projects.GetSurveySatus(invited[1]["UniqueID"].ToString()).Rows[0]["IsEmailOpened"]));
        }
    }
}
