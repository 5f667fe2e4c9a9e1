using PMSBL.Manager;
using PMSLIB;
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace PMSBL
{
    [Serializable]
    public class Emailstatus
    {
        public int Id { get; set; }
        public int Sourceid { get; set; }
        public string Uniqueid { get; set; }
        public int Status { get; set; }
        public DateTime? Updatedtime { get; set; }
    }
    /// <summary>
    /// HTTP module that runs on every request, picks out tracking links by path and records email
    /// opens.
    /// </summary>
    public class TrackRequest : IHttpModule
    {
        // image compiled regular expression
        string pattern = @"/images/(?<key>.*)\.aspx";
        /// <summary>
        /// Not used by GetImage_BeginRequest; only pattern and pattern2 are matched.
        /// </summary>
        string pattern1 = @"/Campaign/(?<key>.*)";
        string pattern2 = @"/Survey/ID=(?<key>.*)\.aspx";

        // file sent back for a tracking image request
        string logoFile = "~/images/download.jpg";
        #region IHttpModule Members

        public void Dispose()
        {

            // nothing to dispose; but method required

        }

        /// <summary>
        /// Hooks into BeginRequest, so tracking paths are handled before any page or file handler
        /// runs.
        /// </summary>
        public void Init(HttpApplication Appl)
        {
            Appl.BeginRequest += new EventHandler(GetImage_BeginRequest);

        }

        #endregion

        /// <summary>
        /// Validates the incoming request to see whether it's trying to write some log record.
        /// </summary>
        public void GetImage_BeginRequest(object sender, EventArgs args)
        {
            HttpApplication a = ((HttpApplication)sender);
            string path = a.Request.Path;
            // regular expression to retrieve the key from the file location
            Regex r = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Regex r1 = new Regex(pattern2, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Survey links like /Survey/ID=<key>.aspx carry an encrypted key, which is decrypted
            // and passed on to mark the survey email as opened. No response is written here, so
            // the request then carries on through normal processing.
            if (r1.IsMatch(path))
            {
                MatchCollection matches = r1.Matches(path);
                if (matches != null && matches.Count > 0)
                {
                    string Keys = EncryptedQueryString.Decrypt(matches[0].Groups["key"].Value).ToStringSafe();
                    ProjectSampleManager projmgr = new ProjectSampleManager();
                    projmgr.IsEmailOpenedUpdateSurvey(Keys);
                }
            }

            // if the request is for the image then write the image
            if (r.IsMatch(path))
            {
                // created a match[] array to parse out the key
                MatchCollection matches = r.Matches(path);
                if (matches != null && matches.Count > 0)
                {
                    string Keys = EncryptedQueryString.Decrypt(matches[0].Groups["key"].Value).ToStringSafe();

                    // Only decrypted keys such as "PanelistCampaignID=42" update a panel campaign;
                    // everything after the first '=' is parsed as the id, giving 42. Any other key
                    // still gets the image but updates nothing.
                    if (Keys.StartsWith("PanelistCampaignID"))
                    {
                        int g = Keys.IndexOf("=");
                        int wid = Keys.Substring(g + 1).ToIntSafe();
                        PMSBL.Manager.SendOutPECampaignManager semail = new Manager.SendOutPECampaignManager();
                        semail.IsEmailOpenedUpdatePE(wid);
                    }
                }
                a.Response.ContentType = "image/jpg";
                a.Response.WriteFile(a.Request.MapPath(logoFile));
                // Response.End stops the request here, so it never reaches a page handler.
                a.Response.End();
            }

        }
    }
}
