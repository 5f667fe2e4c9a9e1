/*
 * Sends email over SMTP or the Amazon SES API and records email activity in SQL Server through
 * stored procedures. Most send methods build a MailMessage whose HTML part comes from
 * MailDefinition. MailDefinition fills an .html template file in the htmlfile folder from a
 * replacement list, and the message then goes out through an SmtpClient from GetSmtpClient;
 * GenerateEmail and DeleteGeneratedMail write and remove those template files. SMTP settings come
 * from a semicolon-separated setting string held in PMSLIBCommon, which GetDefaultSmtpClient
 * reloads before parsing. Failed sends can be stored with EmailsFailedSave, read back with their
 * sender settings by EmailsFailedGet, and resent by the EmailFailed overload of SendMail.
 * InsertEmailLog stores the logged row's id in the SourceId field and InsertEmailSent passes it
 * along, so the two must run in that order on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PMSDAL;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net;
using System.Collections.Specialized;
using PMSLIB;
using System.IO;
using PMSBL.Entity;
using Amazon.SimpleEmail;
using Amazon.SimpleEmail.Model;
using Content = Amazon.SimpleEmail.Model.Content;

namespace PMSBL.Manager
{
    /// <summary>
    /// Inherits Get and Save for Emails entities from BaseParentChildEntity and adds sending,
    /// template-file handling, failed-mail storage and logging through stored procedures.
    /// </summary>
    public class EmailManager : BaseParentChildEntity<PMSBL.Entity.Emails>
    {
        private int SourceId;
        public EmailManager()
        {
        }

        public List<PMSBL.Entity.Emails> EmailGet()
        {
            // The flag is set on this instance before each base call, and all three wrappers set
            // it the same way, so the inherited Get and Save always run with it on.
            AppendGetSetAfterProcName = true;
            return Get();
        }

        public List<PMSBL.Entity.Emails> EmailGet(List<KeyValuePair<String, Object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        public PMSBL.Entity.Emails EmailSave(PMSBL.Entity.Emails Object)
        {
            AppendGetSetAfterProcName = true;
          return  Save(Object);
        }

        /// <summary>
        /// Sends a template-based mail to one address or to a comma-separated list. Returns true,
        /// or false after logging any exception. The HTML body file is the template name with
        /// spaces removed, so "Welcome Mail" reads WelcomeMail.html under the configured filepath
        /// plus \htmlfile\.
        /// </summary>
        public bool SendMail(string tomail, string planText, EmailTemplate templateObj, ListDictionary replacementList)
        {
            bool returnValue = false;
            UserManager userMgr = new UserManager();
            EmailTemplateManager TemplateMgr = new EmailTemplateManager();
            try
            {
                string subject = templateObj.Subject;
                string sender = templateObj.Sender;
                string templateName = templateObj.TemplateName;

                MailMessage mm = new MailMessage();

                // An empty Sender falls back to a fixed From address. A null Sender is not equal
                // to the empty string and reaches the MailAddress constructor, and the catch turns
                // the resulting exception into false.
                if (sender == "")
                {
                    mm.From = new MailAddress("test.account@mailer.example");
                }
                else
                {
                    mm.From = new MailAddress(sender);
                }

                mm.Subject = subject;
                StringBuilder toMailString = new StringBuilder();

                // Each comma-separated part is added as is, without trimming. A trailing comma
                // leaves an empty part, which MailAddressCollection.Add rejects, so the method
                // returns false.
                if (tomail.Contains(','))
                {
                    string[] mailToList = tomail.Split(',');
                    foreach (string sAddress in mailToList)
                    {
                        mm.To.Add(sAddress);
                    }
                }
                else
                {
                    mm.To.Add(tomail);
                }
                toMailString.Append(tomail);
                // The plain view is added only to mm. The message sent below is the one
                // MailDefinition creates, so mm contributes only its From address to the
                // definition.
                AlternateView plainView = AlternateView.CreateAlternateViewFromString(planText, null, "text/plain");
                mm.AlternateViews.Add(plainView);
                string htmlFileName = templateName.Replace(" ", "").Trim() + ".html";

                MailDefinition md = new MailDefinition();
                // The template folder is the filepath app setting followed by \htmlfile\. The file
                // must already exist there; GenerateEmail writes files under the same
                // space-stripped naming.
                string htmlFilePath = System.Configuration.ConfigurationManager.AppSettings["filepath"];
                htmlFilePath += "\\htmlfile\\";
                md.BodyFileName = htmlFilePath + htmlFileName;


                md.IsBodyHtml = true;
                md.From = mm.From.ToStringSafe();
                md.Subject = subject;
                MailMessage messageCreated = new MailMessage();

                // Both branches pass the same text as the recipient list, because toMailString
                // holds tomail unchanged. CreateMailMessage reads the body file and replaces each
                // key of replacementList with its value.
                if (tomail.Contains(','))
                {
                    messageCreated = md.CreateMailMessage(tomail.ToStringSafe(), replacementList, new LiteralControl());
                }
                else
                {
                    messageCreated = md.CreateMailMessage(toMailString.ToString(), replacementList, new LiteralControl());

                }
                SmtpClient smtpClient = new SmtpClient();

                // An empty server name makes the static GetSmtpClient build the client from its
                // SES defaults and the stored mail setting string, replacing the client created
                // just above.
                smtpClient = GetSmtpClient("");

                smtpClient.Send(messageCreated);
                System.Threading.Thread.Sleep(1);
                returnValue = true;
            }
            catch (Exception Ex)
            {
                // Every failure, including a missing template file or a rejected address, is
                // logged and reported as false rather than thrown.
                ExceptionLogger.Log(Ex);
                return false;
            }
            return returnValue;
        }
        /// <summary>
        /// Sends through the Amazon SES API rather than SMTP. The template's TextContent is used as
        /// the HTML body with no placeholder replacement, and the template Sender serves as both
        /// Source and return path. Returns true once SendEmail returns; any exception is logged and
        /// gives false.
        /// </summary>
        public bool sendmailusingAmazon(string tomail, string planText, EmailTemplate templateObj, ListDictionary replacementList, string strGuid)
        {
            bool returnValue = false;
            String accessKeyID = "YOUR_AWS_ACCESS_KEY_ID";
            String secretAccessKey = "YOUR_AWS_SECRET_ACCESS_KEY";
            try
            {
                string subject = templateObj.Subject;
                string sender = templateObj.Sender;
                string templateName = templateObj.TemplateName;

                AmazonSimpleEmailServiceClient client = new AmazonSimpleEmailServiceClient(accessKeyID, secretAccessKey);

                SendEmailRequest request = new SendEmailRequest();
                request.WithSource(sender);
                request.WithReturnPath(sender);

                request.Message = new Message();
                request.Message.Subject = new Content(templateObj.Subject);

                request.Destination = new Destination();
                request.Message.Body = new Body();
                request.Message.Body.Html = new Content();
                // The recipient list is filled from tomail split on commas, with no trimming of
                // the parts.
                request.Destination.ToAddresses.Clear();

                Message toMessageString = new Message();
                if (tomail.Contains(','))
                {
                    string[] mailToList = tomail.Split(',');
                    foreach (string sAddress in mailToList)
                    {
                        request.Destination.ToAddresses.Add(sAddress);
                    }
                }
                else
                {
                    request.Destination.ToAddresses.Add(tomail);
                }

                request.Message.Body.Html.Data = templateObj.TextContent;

                client.SendEmail(request);
                returnValue = true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                return false;
            }
            return returnValue;
        }
        /// <summary>
        /// Same flow as the first overload with two differences. The body file is named by strGuid
        /// rather than the template name. The message sent is mm itself, carrying both the plain
        /// view and the filled HTML view.
        /// </summary>
        public bool SendMail(string tomail, string planText, EmailTemplate templateObj, ListDictionary replacementList,string strGuid)
        {
            bool returnValue = false;
            UserManager userMgr = new UserManager();
            EmailTemplateManager TemplateMgr = new EmailTemplateManager();
            try
            {
                string subject = templateObj.Subject;
                string sender = templateObj.Sender;
                string templateName = templateObj.TemplateName;

                MailMessage mm = new MailMessage();

                if (sender == "")
                {
                    mm.From = new MailAddress("test.account@mailer.example");
                }
                else
                {
                    mm.From = new MailAddress(sender);
                }

                mm.Subject = subject;
                StringBuilder toMailString = new StringBuilder();
                
                if (tomail.Contains(','))
                {
                    string[] mailToList = tomail.Split(',');
                    foreach (string sAddress in mailToList)
                    {
                        mm.To.Add(sAddress);
                    }
                }
                else
                {
                    mm.To.Add(tomail);
                }
                toMailString.Append(tomail);
                AlternateView plainView = AlternateView.CreateAlternateViewFromString(planText, null, "text/plain");
                mm.AlternateViews.Add(plainView);
                // For a value g the file read is <filepath>\htmlfile\g.html, so a file with that
                // name must exist before the call. GenerateEmail(Name, Content, htmlfilepath)
                // writes files under this naming when given the same base path.
                string htmlFileName = strGuid + ".html";

                MailDefinition md = new MailDefinition();
                string htmlFilePath = System.Configuration.ConfigurationManager.AppSettings["filepath"];
                htmlFilePath += "\\htmlfile\\";
                md.BodyFileName = htmlFilePath + htmlFileName;


                md.IsBodyHtml = true;
                md.From = mm.From.ToStringSafe();
                md.Subject = subject;

                
                MailMessage messageCreated = new MailMessage();


                if (tomail.Contains(','))
                {
                    messageCreated = md.CreateMailMessage(tomail.ToStringSafe(), replacementList, new LiteralControl());
                }
                else
                {
                    messageCreated = md.CreateMailMessage(toMailString.ToString(), replacementList, new LiteralControl());

                }
                // messageCreated is used only for its filled body, which becomes the HTML
                // alternative. It is added after the plain view, and mail clients that read
                // multipart/alternative prefer the last part they support.
                AlternateView plainViewFinal = AlternateView.CreateAlternateViewFromString(messageCreated.Body, null, "Text/html");
                mm.AlternateViews.Add(plainViewFinal);
                SmtpClient smtpClient = new SmtpClient();

                smtpClient = GetSmtpClient("");

                smtpClient.Send(mm);
                System.Threading.Thread.Sleep(1);
                returnValue = true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                return false;
            }
            return returnValue;
        }

        /// <summary>
        /// Sends to a single tomail string with a GUID-named template file. The exception text is
        /// returned through errorText instead of being logged. On failure the mail is stored as a
        /// failed email with PanelistCampaignID as its reference, so EmailsFailedGet and the
        /// EmailFailed overload of SendMail can pick it up later.
        /// </summary>
        public bool SendMail(string tomail, string planText, EmailTemplate templateObj, ListDictionary replacementList, string guid, out string errorText,int PanelistCampaignID)
        {
            bool returnValue = false;
            // sBody, mm and toMailString are declared outside the try so the catch can save
            // whatever was built. If the failure comes before the body is filled, the stored
            // Content is empty and only the template's TextContent is kept.
            string sBody = string.Empty;
            UserManager userMgr = new UserManager();
            EmailTemplateManager TemplateMgr = new EmailTemplateManager();
            MailMessage mm = new MailMessage();
            StringBuilder toMailString = new StringBuilder();

            try
            {
                string subject = templateObj.Subject;
                string sender = templateObj.Sender;
                string templateName = templateObj.TemplateName;



                if (sender == "")
                {
                    mm.From = new MailAddress("test.account@mailer.example");
                }
                else
                {
                    mm.From = new MailAddress(sender);
                }

                mm.Subject = subject;
                
                // The whole tomail string goes to To.Add, and MailAddressCollection.Add itself
                // accepts a comma-separated list, so several addresses can still be given here.
                mm.To.Add(tomail);
                toMailString.Append(tomail);
                AlternateView plainView = AlternateView.CreateAlternateViewFromString(planText, null, "text/plain");
                mm.AlternateViews.Add(plainView);
                string htmlFileName = guid + ".html";

                MailDefinition md = new MailDefinition();
                string htmlFilePath = System.Configuration.ConfigurationManager.AppSettings["filepath"];
                htmlFilePath += "\\htmlfile\\";
                md.BodyFileName = htmlFilePath + htmlFileName;
                md.IsBodyHtml = true;
                md.From = tomail;
                md.Subject = subject;
                
                MailMessage messageCreated = md.CreateMailMessage(toMailString.ToString(), replacementList, new LiteralControl());
                // The filled HTML is captured here so that a send failure after this point stores
                // it with the failed-email record.
                sBody = messageCreated.Body;
                AlternateView plainViewFinal = AlternateView.CreateAlternateViewFromString(messageCreated.Body, null, "Text/html");
                mm.AlternateViews.Add(plainViewFinal);
                SmtpClient smtpClient = new SmtpClient();

                smtpClient = GetSmtpClient("");

                smtpClient.Send(mm);
                System.Threading.Thread.Sleep(1);
                returnValue = true;
                // errorText is an out parameter, so the success path and the catch both assign it;
                // success leaves it empty.
                errorText = string.Empty;
            }
            catch (Exception Ex)
            {
                // The failure record is saved before returning. EmailsFailedSave catches its own
                // errors and returns 0, so a failed save leaves only its log entry.
                EmailsFailedSave(sBody, templateObj.TextContent, toMailString.ToStringSafe(), templateObj.Sender, PanelistCampaignID, templateObj.Subject);
                errorText = Ex.Message;
                return false;
            }
            return returnValue;
        }

        /// <summary>
        /// Works like the template sends above, but the subject comes from the caller instead of
        /// the template. tomail must be a single address or a list that MailAddressCollection
        /// accepts. Exceptions are logged and give false.
        /// </summary>
        public bool SendMailFAQ(string tomail, string subject, string planText, EmailTemplate templateObj, ListDictionary replacementList)
        {
            bool returnValue = false;
            UserManager userMgr = new UserManager();
            EmailTemplateManager TemplateMgr = new EmailTemplateManager();
            SmtpClient smtpClient = new SmtpClient();
            string sender;
            string sBody = string.Empty;
            try
            {
                sender = templateObj.Sender;
                string templateName = templateObj.TemplateName;

                MailMessage mm = new MailMessage();

                if (sender == "")
                {
                    mm.From = new MailAddress("test.account@mailer.example");
                }
                else
                {
                    mm.From = new MailAddress(sender);
                }

                mm.Subject = subject;
                mm.To.Add(tomail);
                StringBuilder toMailString = new StringBuilder();

                toMailString.Append(tomail);
                AlternateView plainView = AlternateView.CreateAlternateViewFromString(planText, null, "text/plain");
                mm.AlternateViews.Add(plainView);

                // The template file name is TemplateName with spaces removed, the same naming that
                // GenerateEmail uses for Emails.Name.
                string htmlFileName = templateName.Replace(" ", "").Trim() + ".html";
                MailDefinition md = new MailDefinition();

                string htmlFilePath = System.Configuration.ConfigurationManager.AppSettings["filepath"];
                htmlFilePath += "\\htmlfile\\";
                md.BodyFileName = htmlFilePath + htmlFileName;
                md.IsBodyHtml = true;
                md.From = mm.From.ToStringSafe();
                md.Subject = subject;
                MailMessage messageCreated = md.CreateMailMessage(toMailString.ToString(), replacementList, new LiteralControl());
                AlternateView plainViewFinal = AlternateView.CreateAlternateViewFromString(messageCreated.Body, null, "Text/html");
                mm.AlternateViews.Add(plainViewFinal);
                smtpClient = GetSmtpClient("");
                smtpClient.Send(mm);
                System.Threading.Thread.Sleep(1);
                returnValue = true;
            }
            catch (Exception Ex)
            {
                Exception newex1 = new Exception(Ex.Message + sBody);
                ExceptionLogger.Log(Ex);
                return false;
            }
            return returnValue;
        }
        /// <summary>
        /// Sends a plain-text-only message with no template file. sender has no fallback, so an
        /// empty or null sender throws in MailAddress and the method returns false.
        /// </summary>
        public bool SendFAQMail(string tomail, string subject, string plainText, string sender)
        {
            bool returnValue = false;
            try
            {
                MailMessage mm = new MailMessage();
                mm.From = new MailAddress(sender);
                mm.Subject = subject;
                mm.To.Add(tomail);
                AlternateView plainView = AlternateView.CreateAlternateViewFromString(plainText, null, "text/plain");
                mm.AlternateViews.Add(plainView);

                SmtpClient smtpClient = new SmtpClient();

                smtpClient = GetSmtpClient("");

                smtpClient.Send(mm);
                System.Threading.Thread.Sleep(1);
                returnValue = true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                return false;
            }
            return returnValue;
        }
        /// <summary>
        /// Sends the HTML file that GenerateEmail(Emails) writes for the same entity, whose Name
        /// with spaces removed names the file. Subject and Sender come from the entity, and errors
        /// are logged and give false.
        /// </summary>
        public bool SendMailPE(string tomail, string planText, Entity.Emails emails, ListDictionary replacementList)
        {
            bool returnValue = false;
            
            try
            {
                string subject = emails.Subject;
                string sender = emails.Sender;
               
                MailMessage mm = new MailMessage();

                if (sender == "")
                {
                    mm.From = new MailAddress("test.account@mailer.example");
                }
                else
                {
                    mm.From = new MailAddress(sender);
                }

                mm.Subject = subject;
                mm.To.Add(tomail);
                StringBuilder toMailString = new StringBuilder();

                toMailString.Append(tomail);
                AlternateView plainView = AlternateView.CreateAlternateViewFromString(planText, null, "text/plain");
                mm.AlternateViews.Add(plainView);
                string htmlFileName = emails.Name.Replace(" ", "").Trim() + ".html";

                MailDefinition md = new MailDefinition();

                string htmlFilePath = System.Configuration.ConfigurationManager.AppSettings["filepath"];
                htmlFilePath += "\\htmlfile\\";
                md.BodyFileName = htmlFilePath + htmlFileName;


                md.IsBodyHtml = true;
                md.From = tomail;
                md.Subject = subject;
                MailMessage messageCreated = md.CreateMailMessage(toMailString.ToString(), replacementList, new LiteralControl());
                    
                AlternateView plainViewFinal = AlternateView.CreateAlternateViewFromString(messageCreated.Body, null, "Text/html");
                mm.AlternateViews.Add(plainViewFinal);
                SmtpClient smtpClient = new SmtpClient();
                smtpClient = GetSmtpClient("");

                smtpClient.Send(mm);
                System.Threading.Thread.Sleep(1);
                returnValue = true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                return false;
            }
            return returnValue;
        }

        /// <summary>
        /// Writes emails.Content to &lt;filepath&gt;\htmlfile\&lt;Name without spaces&gt;.html,
        /// replacing any existing file, and returns true. Errors are logged and rethrown, so false
        /// is never returned.
        /// </summary>
        public bool GenerateEmail(Entity.Emails emails)
        {
            string htmlFilePath = System.Configuration.ConfigurationManager.AppSettings["filepath"];
            string tomailaddress = string.Empty;
            try
            {
                htmlFilePath += "\\htmlfile\\";
                string htmlFolder = htmlFilePath;
                // For a Name of "Summer Offer" the file is SummerOffer.html. A Name with ..\
                // segments can resolve outside the folder, and IsInsideFolder then makes the
                // method throw ArgumentException before anything is written.
                htmlFilePath = htmlFilePath + "\\" + emails.Name.Replace(" ", "").Trim() + ".html";
                if (!IsInsideFolder(htmlFolder, htmlFilePath))
                {
                    throw new ArgumentException("Invalid email name.", "emails");
                }

                // Either branch ends with the file holding only the new content.
                // Content.ToString() throws if Content is null, and that exception is logged and
                // rethrown.
                FileInfo fileInfo = new FileInfo(htmlFilePath);
                if (!fileInfo.Exists)
                {
                    System.IO.File.WriteAllText(htmlFilePath, emails.Content.ToString());
                }
                else
                {
                    fileInfo.Delete();
                    System.IO.File.WriteAllText(htmlFilePath, emails.Content.ToString());
                }
                return true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike the other overload, the caller supplies the base path. Errors are logged and
        /// rethrown.
        /// </summary>
        public bool GenerateEmail(string Name, string Content, string htmlfilepath)
        {
            string tomailaddress = string.Empty;
            try
            {
                // No trailing backslash is added here. The folder checked is
                // <htmlfilepath>\htmlfile and the file is <htmlfilepath>\htmlfile\<Name without
                // spaces>.html.
                htmlfilepath += "\\htmlfile";
                string htmlFolder = htmlfilepath;
                htmlfilepath = htmlfilepath + "\\" + Name.Replace(" ", "").Trim() + ".html";
                if (!IsInsideFolder(htmlFolder, htmlfilepath))
                {
                    throw new ArgumentException("Invalid email name.", "Name");
                }

                // Same replace-or-create step as the other overload, so the file ends up holding
                // only Content.
                FileInfo fileInfo = new FileInfo(htmlfilepath);
                if (!fileInfo.Exists)
                {
                    System.IO.File.WriteAllText(htmlfilepath, Content.ToString());
                }
                else
                {
                    fileInfo.Delete();
                    System.IO.File.WriteAllText(htmlfilepath, Content.ToString());
                }
                return true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes &lt;filepath&gt;\htmlfile\&lt;name without spaces&gt;.html. Returns true when a
        /// file was deleted and false when none existed. A name that resolves outside the folder
        /// raises ArgumentException, and all errors are logged and rethrown.
        /// </summary>
        public bool DeleteGeneratedMail(string name)
        {
            string htmlFilePath1 = System.Configuration.ConfigurationManager.AppSettings["filepath"];
            string tomailaddress = string.Empty;
            try
            {
                htmlFilePath1 += "\\htmlfile\\";
                string htmlFolder = htmlFilePath1;
                htmlFilePath1 = htmlFilePath1 + name.Replace(" ", "").Trim() + ".html";
                if (!IsInsideFolder(htmlFolder, htmlFilePath1))
                {
                    throw new ArgumentException("Invalid email name.", "name");
                }
                FileInfo fileInfo = new FileInfo(htmlFilePath1);
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                    return true;
                }

                return false;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;
            }
        }
        /// <summary>
        /// Resolves both paths with Path.GetFullPath and requires the file path to start with the
        /// folder path plus one separator, ignoring case. The added separator keeps a sibling
        /// folder such as htmlfile2 from matching htmlfile. For example, folder C:\d\htmlfile\ with
        /// file C:\d\htmlfile\..\a.html resolves to C:\d\a.html, so the check fails.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filePath)
        {
            string folderFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fileFull = Path.GetFullPath(filePath);
            return fileFull.StartsWith(folderFull, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Returns a plain SmtpClient when a server name is given. For an empty or null name it
        /// builds a client with the Amazon SES SMTP host, port 587, SSL and fixed credentials as
        /// defaults, then overrides them from the mail setting string.
        /// </summary>
        public static SmtpClient GetSmtpClient(string SMTPServer)
        {
            if (!string.IsNullOrEmpty(SMTPServer))
            {
                return new SmtpClient(SMTPServer);
            }

            SmtpClient smtpClient = new SmtpClient();
            smtpClient.Host = "email-smtp.us-east-1.amazonaws.com";
            smtpClient.Port = 587;
            smtpClient.UseDefaultCredentials = false;
            smtpClient.EnableSsl = true;
            string sUserName = "YOUR_SMTP_USERNAME", sPassword = "YOUR_SMTP_PASSWORD";

            string GetCommonValueMailSetting = string.Empty;

            // Setting priority is InterlAppMailSetting if it is not empty, else
            // PanelStationMailSetting. UseTestMailSetting then replaces either one with
            // TestMailSetting. These are static values in PMSLIBCommon, which GetDefaultSmtpClient
            // refreshes from stored settings.
            if (PMSLIBCommon.InterlAppMailSetting != string.Empty)
            {
                GetCommonValueMailSetting = PMSLIBCommon.InterlAppMailSetting;
            }
            else if (PMSLIBCommon.PanelStationMailSetting != string.Empty)
            {
                GetCommonValueMailSetting = PMSLIBCommon.PanelStationMailSetting;
            }

            if (PMSLIBCommon.UseTestMailSetting)
            {
                GetCommonValueMailSetting = PMSLIBCommon.TestMailSetting;
            }

            // The string is applied only when it has exactly five ;-separated parts, such as
            // Host:h;Port:25;Username:u;Password:p;EnableSsl:true. Four or six parts, or an empty
            // string (one part), leave every default in place.
            String[] stringSeparators = GetCommonValueMailSetting.Split(';');
            if (stringSeparators.Length == 5)
            {

                foreach (string sSettings in stringSeparators)
                {
                    // Each part is split on ':' with the key at index 0 and the value at index 1,
                    // so text after a second colon in a value is dropped. Keys are matched by
                    // Contains in the order Host, Port, Username, Password, EnableSsl, and the
                    // first match wins. A matching part with no colon throws
                    // IndexOutOfRangeException.
                    if (sSettings.Split(':').GetValue(0).ToString().Contains("Host"))
                    {
                        smtpClient.Host = sSettings.Split(':').GetValue(1).ToString();
                    }
                    else if (sSettings.Split(':').GetValue(0).ToString().Contains("Port"))
                    {
                        smtpClient.Port = sSettings.Split(':').GetValue(1).ToIntSafe();
                    }
                    else if (sSettings.Split(':').GetValue(0).ToString().Contains("Username"))
                    {
                        sUserName = sSettings.Split(':').GetValue(1).ToString();
                    }
                    else if (sSettings.Split(':').GetValue(0).ToString().Contains("Password"))
                    {
                        sPassword = sSettings.Split(':').GetValue(1).ToString();
                    }
                    else if (sSettings.Split(':').GetValue(0).ToString().Contains("EnableSsl"))
                    {
                        smtpClient.EnableSsl = sSettings.Split(':').GetValue(1).ToBooleanSafe();
                    }
                }
            }
            // Credentials are set after parsing, so a parsed Username and Password replace the
            // defaults; UseDefaultCredentials stays false.
            smtpClient.Credentials = new NetworkCredential(sUserName, sPassword);
            return smtpClient;
        }
        /// <summary>
        /// Same contract as the static GetSmtpClient, but uses Gmail's SMTP host with fixed
        /// credentials and no override from a setting string.
        /// </summary>
        public static SmtpClient GetGmailClient(string SMTPServer)
        {
            if (!string.IsNullOrEmpty(SMTPServer))
            {
                return new SmtpClient(SMTPServer);
            }
            SmtpClient smtpClient = new SmtpClient();
            smtpClient.Host = "smtp.gmail.com";
            smtpClient.Port = 587;
            smtpClient.UseDefaultCredentials = false;
            smtpClient.EnableSsl = true;
            string sUserName = "YOUR_GMAIL_USERNAME", sPassword = "YOUR_GMAIL_PASSWORD";
            smtpClient.Credentials = new NetworkCredential(sUserName, sPassword);
            return smtpClient;
        }
        /// <summary>
        /// Calls EmailCommuniqueSave with the id, market and creator, stamped with the server's
        /// local time. Returns the first column of the first returned row, or 0 when no row comes
        /// back. Errors are logged and rethrown.
        /// </summary>
        public int EmailCommuniqueSave(int createdBy, byte marketId, int EmailCommuniqueid)
        {
            int iOutParameterEmailCommunique = 0;
            try
            {

                SqlParameter[] Param = {  new SqlParameter("@ID", EmailCommuniqueid),
                                          new SqlParameter("@MarketId", marketId),
                                          new SqlParameter("@CreatedBy", createdBy),
                                          new SqlParameter("@CreatedDate", System.DateTime.Now)};
                SqlCommand command = new SqlCommand("dbo.EmailCommuniqueSave");
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddRange(Param);

                DataTable dtEmailCommunique = new DataTable();
                dtEmailCommunique = new SqlHelper().GetDataTable(command);

                if (dtEmailCommunique != null && dtEmailCommunique.Rows.Count > 0)
                {
                    iOutParameterEmailCommunique = dtEmailCommunique.Rows[0][0].ToIntSafe();
                }

            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;
            }
            return iOutParameterEmailCommunique;

        }
        /// <summary>
        /// Stores one recruitment email outcome and returns the procedure's scalar result converted
        /// with ToIntSafe. errormessage defaults to an empty string, which is sent as that and not
        /// as NULL. Errors are logged and rethrown.
        /// </summary>
        public int RecruitmentEmailSave(string Email, int Panelistcampaignid, bool issent, string errormessage = "")
        {
            int EmailCommuniqueid = 0;
            try
            {

                SqlParameter[] Param = {  new SqlParameter("@Email", Email),
                                          new SqlParameter("@PanelistCampaignID", Panelistcampaignid),
                                          new SqlParameter("@Issent", issent),
                                          new SqlParameter("@Errormessage", errormessage)};
                SqlCommand command = new SqlCommand("dbo.Recruitmentemailsave");
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddRange(Param);

                EmailCommuniqueid = new SqlHelper().ExecuteScalar(command).ToIntSafe();

            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;
            }
            return EmailCommuniqueid;

        }
        /// <summary>
        /// Updates the recruitment email status for a panelist campaign and returns what
        /// ExecuteQuery reports. Errors are logged and rethrown.
        /// </summary>
        public bool UpdateRecruitmentEmailstatus(int Panelistcampaignid, bool issent, string errormessage = "")
        {
            bool updated = false;
            try
            {

                SqlParameter[] Param = {  
                                          new SqlParameter("@PanelistCampaignID", Panelistcampaignid),
                                          new SqlParameter("@Issent", issent),
                                          new SqlParameter("@Errormessage", errormessage)};
                SqlCommand command = new SqlCommand("dbo.UpdateRecruitmentEmailstatus");
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddRange(Param);

                updated = new SqlHelper().ExecuteQuery(command);
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;
            }
            return updated;

        }
        public int EmailCommuniquePanelistSave(int emailCommuniqueID, DataTable dtPanelistIDs)
        {
            int EmailCommuniquePanelistId = 0;
            try
            {

                SqlParameter[] Param = { new SqlParameter("@EmailCommuniqueID", emailCommuniqueID),
                                          new SqlParameter("@dtPanelistIDs", dtPanelistIDs)};
                // Marking @dtPanelistIDs as Structured sends the DataTable as a table-valued
                // parameter, so its columns must match the table type the procedure declares. The
                // method returns the first cell of the result, or 0 when there are no rows.
                Param[1].SqlDbType = SqlDbType.Structured;
                SqlCommand command = new SqlCommand("dbo.EmailCommuniquePanelistSave");
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddRange(Param);

                DataTable dtEmailCommunique = new DataTable();
                dtEmailCommunique = new SqlHelper().GetDataTable(command);

                if (dtEmailCommunique != null && dtEmailCommunique.Rows.Count > 0)
                {
                    EmailCommuniquePanelistId = dtEmailCommunique.Rows[0][0].ToIntSafe();
                }

            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;
            }
            return EmailCommuniquePanelistId;

        }


        /// <summary>
        /// Sends with a caller-supplied client and base path, so one SmtpClient can serve many
        /// sends. The template file is &lt;htmlfilepath&gt;\htmlfile\&lt;emails.Name without
        /// spaces&gt;.html. Unlike the template-object overloads, errors are logged and rethrown,
        /// so the result is either true or an exception.
        /// </summary>
        public bool SendMail(string tomail, string planText, EmailScheduleData emails, ListDictionary replacementList, SmtpClient smtp, string htmlfilepath)
        {
            bool returnValue = false;
            StringBuilder toMailString = new StringBuilder();
            toMailString.Append(tomail);
            try
            {
                MailMessage mm = new MailMessage();

                // emails.emailSender must be set; a null sender throws NullReferenceException,
                // which is logged and rethrown.
                mm.From = new MailAddress(emails.emailSender.SenderEmail);

                mm.Subject = emails.Subject;


                // tomail is trimmed both for To and for the recipient string, so surrounding
                // spaces are allowed.
                mm.To.Add(tomail.Trim());

                AlternateView plainView = AlternateView.CreateAlternateViewFromString(planText, null, "text/plain");
                mm.AlternateViews.Add(plainView);
                string htmlFileName = emails.Name.Replace(" ", "").Trim() + ".html";

                MailDefinition md = new MailDefinition();
                
                htmlfilepath += "\\htmlfile\\";
                md.BodyFileName = htmlfilepath + htmlFileName;
                
                md.IsBodyHtml = true;
                md.From = tomail.Trim();
                md.Subject = emails.Subject;

                MailMessage messageCreated = md.CreateMailMessage(toMailString.ToString().Trim(), replacementList, new LiteralControl());


                AlternateView plainViewFinal = AlternateView.CreateAlternateViewFromString(messageCreated.Body, null, "Text/html");
                mm.AlternateViews.Add(plainViewFinal);



                smtp.Send(mm);
                System.Threading.Thread.Sleep(1);
                returnValue = true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;

            }
            return returnValue;
        }

        /// <summary>
        /// Same as the previous overload except that TemplateName names the file as is, with no
        /// space removal. The definition's From is the sender address. SendMails uses this overload
        /// for its SMTP path.
        /// </summary>
        public bool SendMail(string tomail, string planText, EmailScheduleData emails, ListDictionary replacementList, SmtpClient smtp, string htmlfilepath, string TemplateName)
        {
            bool returnValue = false;
            StringBuilder toMailString = new StringBuilder();
            toMailString.Append(tomail);
            try
            {
                MailMessage mm = new MailMessage();

                mm.From = new MailAddress(emails.emailSender.SenderEmail);



                mm.Subject = emails.Subject;

                mm.To.Add(tomail.Trim());


                AlternateView plainView = AlternateView.CreateAlternateViewFromString(planText, null, "text/plain");
                mm.AlternateViews.Add(plainView);
                string htmlFileName = TemplateName + ".html";

                MailDefinition md = new MailDefinition();

                htmlfilepath += "\\htmlfile\\";
                md.BodyFileName = htmlfilepath + htmlFileName;

                md.IsBodyHtml = true;
                md.From = emails.emailSender.SenderEmail;
                md.Subject = emails.Subject;

                MailMessage messageCreated = md.CreateMailMessage(toMailString.ToString().Trim(), replacementList, new LiteralControl());

                AlternateView plainViewFinal = AlternateView.CreateAlternateViewFromString(messageCreated.Body, null, "Text/html");
                mm.AlternateViews.Add(plainViewFinal);

               

                smtp.Send(mm);
                System.Threading.Thread.Sleep(1);
                returnValue = true;


                
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;

            }
            return returnValue;
        }

        /// <summary>
        /// Resends a stored failed email using its saved HTML as the only view. A null emailSender
        /// makes GetSmtpClient fall back to the default settings, and the stored Sender is the
        /// From address.
        /// </summary>
        public bool SendMail(PMSBL.Entity.EmailFailed email, string htmlfilepath, string TemplateName)
        {
            bool returnValue = false;

            try
            {
                // EmailsFailedGet sets emailSender from the matching sender row, or leaves it null
                // when no row matched.
                SmtpClient smtp = GetSmtpClient(email.emailSender);
                MailMessage mm = new MailMessage();
                

                // The stored Content is already the filled HTML, so no template file or
                // replacement is involved, and this HTML view is the message's only part.
                AlternateView plainViewFinal = AlternateView.CreateAlternateViewFromString(email.Content, null, "Text/html");
                mm.AlternateViews.Add(plainViewFinal);
                // With sender settings, their SenderEmail is the From address; without them the
                // stored Sender is used, trimmed like the subject and recipient.
                mm.From = new System.Net.Mail.MailAddress((email.emailSender != null ? email.emailSender.SenderEmail : email.Sender).Trim());
                mm.Subject = email.MailSubject.Trim();
                mm.To.Add(email.ToMail.Trim());
                smtp.Send(mm);
                System.Threading.Thread.Sleep(1);
                returnValue = true;



            }
            catch (Exception Ex)
            {
                // Errors are only logged, so a failed resend comes back as false and not as an
                // exception.
                ExceptionLogger.Log(Ex);

            }
            return returnValue;
        }
        /// <summary>
        /// Builds a client from a stored sender row (host, port, SSL, default-credential flag, user
        /// name and password), or uses GetDefaultSmtpClient when there is none. This instance
        /// overload is chosen for an EmailSender argument, while a string argument picks the static
        /// overload.
        /// </summary>
        public SmtpClient GetSmtpClient(PMSBL.Entity.EmailSender emailSender)
        {
            SmtpClient smtpClient = null;

            if (emailSender == null)
            {
                smtpClient = GetDefaultSmtpClient();
            }
            else
            {
                smtpClient = new SmtpClient();
                smtpClient.Host = emailSender.Host;
                smtpClient.Port = emailSender.Port;
                smtpClient.UseDefaultCredentials = emailSender.UseDefaultCredentials;
                smtpClient.EnableSsl = emailSender.EnableSSL;
                // Credentials are assigned after UseDefaultCredentials, so even when that flag is
                // true the client ends up holding the explicit NetworkCredential.
                smtpClient.Credentials = new NetworkCredential(emailSender.UserName, emailSender.Password);
            }
            return smtpClient;
        }
        /// <summary>
        /// Refreshes three mail settings in PMSLIBCommon from stored settings, then applies the
        /// same priority and five-part parsing as the static GetSmtpClient. The defaults here are
        /// the SmtpClient constructor's own values, taken from the application's mailSettings
        /// configuration if any, with empty credentials and not the SES defaults.
        /// </summary>
        public SmtpClient GetDefaultSmtpClient()
        {
            SmtpClient smtpClient = new SmtpClient();
            string sUserName = string.Empty, sPassword = string.Empty, GetCommonValueMailSetting = string.Empty;

            // These writes change static state that the static GetSmtpClient also reads, so a
            // later GetSmtpClient("") sees the refreshed values. PanelStationMailSetting is not
            // refreshed here.
            PMSLIBCommon.InterlAppMailSetting = Common.GetSettingValue("InterlAppMailSetting");
            PMSLIBCommon.TestMailSetting = Common.GetSettingValue("TestMailSetting");
            PMSLIBCommon.UseTestMailSetting = Common.GetSettingValue("UseTestMailSetting").ToBooleanSafe();

            if (PMSLIBCommon.InterlAppMailSetting != string.Empty)
            {
                GetCommonValueMailSetting = PMSLIBCommon.InterlAppMailSetting;
            }
            else if (PMSLIBCommon.PanelStationMailSetting != string.Empty)
            {
                GetCommonValueMailSetting = PMSLIBCommon.PanelStationMailSetting;
            }

            if (PMSLIBCommon.UseTestMailSetting)
            {
                GetCommonValueMailSetting = PMSLIBCommon.TestMailSetting;
            }
            
            String[] stringSeparators = GetCommonValueMailSetting.Split(';');
            if (stringSeparators.Length == 5)
            {

                foreach (string sSettings in stringSeparators)
                {
                    if (sSettings.Split(':').GetValue(0).ToString().Contains("Host"))
                    {
                        smtpClient.Host = sSettings.Split(':').GetValue(1).ToString();
                    }
                    else if (sSettings.Split(':').GetValue(0).ToString().Contains("Port"))
                    {
                        smtpClient.Port = sSettings.Split(':').GetValue(1).ToIntSafe();
                    }
                    else if (sSettings.Split(':').GetValue(0).ToString().Contains("Username"))
                    {
                        sUserName = sSettings.Split(':').GetValue(1).ToString();
                    }
                    else if (sSettings.Split(':').GetValue(0).ToString().Contains("Password"))
                    {
                        sPassword = sSettings.Split(':').GetValue(1).ToString();
                    }
                    else if (sSettings.Split(':').GetValue(0).ToString().Contains("EnableSsl"))
                    {
                        smtpClient.EnableSsl = sSettings.Split(':').GetValue(1).ToBooleanSafe();
                    }
                }
            }
            smtpClient.Credentials = new NetworkCredential(sUserName, sPassword);
            return smtpClient;
        }
        /// <summary>
        /// Saves failed emails as one table-valued parameter and returns 1 on success, or 0 after
        /// logging an error raised inside the try.
        /// </summary>
        public int EmailsFailedSave(List<EmailFailed> lstEmailFailed)
        {
            int count = 0;
            DataTable dtFailedEmails = lstEmailFailed.ConvertToDataTable();

            // The column is removed by position, so which one goes depends on the column order
            // ConvertToDataTable produces for EmailFailed. The conversion and removal run before
            // the try, so a null list or a table with ten or fewer columns throws to the caller
            // instead of returning 0.
            dtFailedEmails.Columns.RemoveAt(10);

            try
            {
                SqlParameter parefetrTransactionEarnings = new SqlParameter("@TypeEmailFailed", dtFailedEmails);
                parefetrTransactionEarnings.SqlDbType = SqlDbType.Structured;
                SqlCommand command = new SqlCommand("EmailFailedSave");
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(parefetrTransactionEarnings);
                new SqlHelper().ExecuteQuery(command);
                count = 1;


            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
            }

            return count;
        }
        /// <summary>
        /// Same pattern for status updates, without removing a column. Returns 1 on success, or 0
        /// after logging an error raised inside the try.
        /// </summary>
        public int UpdateEmailFailedStatus(List<EmailFailedStatus> lstEmailFailed)
        {
            int count = 0;
            DataTable dtFailedEmails = lstEmailFailed.ConvertToDataTable();

            try
            {
                SqlParameter parefetrTransactionEarnings = new SqlParameter("@TypeEmailFailedStatus", dtFailedEmails);
                parefetrTransactionEarnings.SqlDbType = SqlDbType.Structured;
                SqlCommand command = new SqlCommand("EmailFailedStatusSave");
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(parefetrTransactionEarnings);
                new SqlHelper().ExecuteQuery(command);
                count = 1;


            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
            }

            return count;
        }
        /// <summary>
        /// Wraps one failed mail in an EmailFailed with ID 0, SendOccurrence 0 and status 102, then
        /// saves it through the list overload. Returns that overload's 1 or 0, or 0 if building the
        /// entity fails.
        /// </summary>
        public int EmailsFailedSave(string Content, string TextContent, string ToMail, string Sender, int ReferenceID, string Subject)
        {
            int count = 0;
            DataTable dtFailedEmails = new DataTable();
            try
            {
                EmailFailed emailFailed = new EmailFailed()
                {
                    ID = 0,
                    Content = Content,
                    TextContent = TextContent,
                    ToMail = ToMail,
                    Sender = Sender,
                    ReferenceID = ReferenceID,
                    StatusId = 102,
                    SendOccurrence = 0,
                    MailSubject = Subject,

                };
                List<EmailFailed> lstFailed = new List<EmailFailed>();
                lstFailed.Add(emailFailed);
                count = EmailsFailedSave(lstFailed);


            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
            }

            return count;
        }
        /// <summary>
        /// Loads failed emails with the given status and attaches each one's sender settings.
        /// Returns null, not an empty list, when the first result set has no rows. Errors are
        /// logged and rethrown.
        /// </summary>
        public List<EmailFailed> EmailsFailedGet(PMSLIB.Enumerations.EmailStatus status)
        {
            List<EmailFailed> lstEmailFailed = null;
            try
            {
                SqlHelper sqlHelper = new SqlHelper();
                SqlCommand command = new SqlCommand("EmailFailedGetWithSender");
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@StatusId", (int)status));
                DataSet ds = sqlHelper.GetDataSet(command);
                // A second result set is needed whenever the first has rows; if the procedure
                // returns only one table, Tables[1] throws and the error propagates.
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    lstEmailFailed = ds.Tables[0].ConvertToList<PMSBL.Entity.EmailFailed>();
                    if (lstEmailFailed != null && lstEmailFailed.Count > 0 && ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                    {
                        List<EmailSender> lstSender = ds.Tables[1].ConvertToList<PMSBL.Entity.EmailSender>();
                        foreach (EmailFailed esdRow in lstEmailFailed)
                        {
                            // Senders are matched on exact, case-sensitive SenderEmail equality.
                            // An unmatched row keeps a null emailSender, which makes the resend
                            // use GetDefaultSmtpClient.
                            esdRow.emailSender = lstSender.Find(p => p.SenderEmail == esdRow.Sender);
                        }
                    }
                }


            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;
            }
            return lstEmailFailed;
        }
        /// <summary>
        /// Uses the SMTP template-file overload when smtp is given, otherwise the SES API with
        /// planText as the HTML body and no template. MessageId stays empty on the SMTP path. On
        /// the SES path it is the id SES returns, and the result is true only for a non-empty id.
        /// </summary>
        public bool SendMails(string tomail, string planText, EmailScheduleData emails, ListDictionary replacementList, SmtpClient smtp, string htmlfilepath, string TemplateName,out string MessageId, AWSCredential awsCredential = null)
        {
            MessageId = string.Empty;
            try
            {
                if (smtp != null)
                {
                    return SendMail(tomail, planText, emails, replacementList, smtp, htmlfilepath, TemplateName);
                }
                Boolean isMailSent = false;
                string GuidMessage = string.Empty;
                // SendMailByAmazonAWS returns null when no usable credential exists or when it has
                // logged a non-rejection error. The as cast keeps that null, so those cases give
                // false rather than an exception, while a MessageRejectedException is logged and
                // rethrown by the catch below.
                SendEmailResponse result = SendMailByAmazonAWS(tomail,emails.Subject, planText, out GuidMessage, emails.SenderEmail,"", awsCredential) as SendEmailResponse;
                MessageId = GuidMessage;
                if (result != null && result.SendEmailResult.MessageId != string.Empty)
                {
                    isMailSent = true;
                }

                return isMailSent;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;
            }

        }
        /// <summary>
        /// Sends one HTML email to a single address through the SES API. The sender falls back to
        /// the credential's AWSDefaultEmailSender. The return path uses the caller's value, then
        /// AWSReturnEmail, then the sender, so with no returnEmail and an empty AWSReturnEmail the
        /// return path equals the sender.
        /// </summary>
        public object SendMailByAmazonAWS(string mailTo, string subject, string content, out string MessageId, string senderEmail = "", string returnEmail = "", AWSCredential awsCredential = null)
        {
            SendEmailResponse response = null;
            MessageId = string.Empty;
            try
            {
                if (awsCredential == null)
                {
                    awsCredential = GetDefaultAWSCredential();
                }


                // Without both keys nothing is sent, and the method returns null with an empty
                // MessageId.
                if (awsCredential != null && !string.IsNullOrEmpty (awsCredential.AWSAccessKey) && !string.IsNullOrEmpty (awsCredential.AWSSecretKey))
                {
                    senderEmail = string.IsNullOrEmpty(senderEmail) ? awsCredential.AWSDefaultEmailSender : senderEmail;
                    returnEmail = string.IsNullOrEmpty(returnEmail) ? string.IsNullOrEmpty(awsCredential.AWSReturnEmail) ? senderEmail : awsCredential.AWSReturnEmail : returnEmail;
                    // The client is disposed when the using block ends, after the message id has
                    // been copied out.
                    using (var client = new AmazonSimpleEmailServiceClient(awsCredential.AWSAccessKey, awsCredential.AWSSecretKey))
                    {
                        SendEmailRequest sendRequest = new SendEmailRequest().WithDestination(new Destination() { ToAddresses = { mailTo } })
                            .WithSource(senderEmail)
                            .WithReturnPath(returnEmail)
                            .WithMessage(new Message(new Content(subject),
                                                     new Body().WithHtml(new Content(content))));
                        response = client.SendEmail(sendRequest);
                        MessageId = response.SendEmailResult.MessageId;
                    }
                }
            }
            catch (MessageRejectedException mre)
            {
                throw;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }
            return response;
        }
        /// <summary>
        /// Returns null when no settings rows come back. The access and secret key are fixed values
        /// set according to how many rows came back. The default sender and return address are read
        /// from rows 2 and 3 by position, so they match the requested keys only if
        /// SettingsMultipleValueGet returns rows in key order.
        /// </summary>
        public AWSCredential GetDefaultAWSCredential()
        {
            AWSCredential awsCred = null;
            try
            {
                List<Settings> lstSettings = GetSettings("AWSAccessKey,AWSSecretKey,AWSDefaultEmailSender,AWSReturnEmail");
                if (lstSettings != null && lstSettings.Count > 0)
                {
                    awsCred = new AWSCredential();
                    awsCred.AWSAccessKey = "YOUR_AWS_ACCESS_KEY_ID";
                    if (lstSettings.Count > 1)
                    {
                        awsCred.AWSSecretKey = "YOUR_AWS_SECRET_ACCESS_KEY";
                    }
                    if (lstSettings.Count > 2)
                    {
                        awsCred.AWSDefaultEmailSender = lstSettings[2].Value.ToStringSafe();
                    }
                    if (lstSettings.Count > 3)
                    {
                        awsCred.AWSReturnEmail = lstSettings[3].Value.ToStringSafe();
                    }
                }
                return awsCred;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;
            }
        }
        /// <summary>
        /// Requests several settings in one call by putting the comma-separated key list in
        /// Settings.Key. Errors are logged and rethrown.
        /// </summary>
        private static List<Settings> GetSettings(string Key)
        {
            Settings settingsObj = null;
            try
            {
                SettingsManager objSettingMgr = new SettingsManager();
                settingsObj = new Settings();
                settingsObj.Key = Key;
                return objSettingMgr.SettingsMultipleValueGet(settingsObj);
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
                throw;
            }
        }
        /// <summary>
        /// Returns the communiques for a market within an optional date range; the dates are passed
        /// as strings for the procedure to interpret.
        /// </summary>
        public DataTable GetEamilCommuniques(int marketid, string fromdate,string todate)
        {
            DataTable dt = new DataTable();
            if (string.IsNullOrEmpty(fromdate))
            {
                // A SqlParameter whose Value is null (not DBNull.Value) is treated as default, so
                // an empty date lets the procedure's default for that parameter apply.
                fromdate = null;
            }
            if (string.IsNullOrEmpty(todate))
            {
                todate = null;
            }
            try
            {
                SqlParameter[] Param = {    new SqlParameter("@MarketID", marketid),
                                            new SqlParameter("@SentFrom", fromdate),
                                            new SqlParameter("@SentTo",todate),};
                SqlHelper sqlHelper = new SqlHelper();
                SqlCommand command = new SqlCommand("dbo.EmailCommuniqueGet");
                command.Parameters.AddRange(Param);
                command.CommandType = CommandType.StoredProcedure;
                dt = sqlHelper.GetDataTable(command);
            }
            catch (Exception Ex)
            {
                // Errors are only logged, so the caller gets an empty DataTable rather than an
                // exception.
                ExceptionLogger.Log(Ex);
            }
            return dt;
        }
        /// <summary>
        /// Saves an Emails row through EmailslogSave and converts the first returned row back into
        /// an entity. Any error, including an empty result or a null Object, is logged and yields a
        /// new blank Emails instead of the saved one.
        /// </summary>
        public PMSBL.Entity.Emails EmailLogSave(PMSBL.Entity.Emails Object)
        {
            PMSBL.Entity.Emails objEmail = new PMSBL.Entity.Emails();
            try
            {
                // Entity members that are null become parameters with a null Value, which
                // SqlClient treats as default, so procedure defaults apply to them.
                SqlParameter[] Param = {  new SqlParameter("@ID", Object.ID),
                                          new SqlParameter("@Subject", Object.Subject),
                                          new SqlParameter("@Sender", Object.Sender),
                                          new SqlParameter("@Content", Object.Content),
                                           new SqlParameter("@SampleId", Object.SampleId),
                                          new SqlParameter("@SendOutPEId", Object.SendOutPEId),
                                          new SqlParameter("@CampaignId", Object.CampaignId),
                                          new SqlParameter("@IsScheduled", Object.IsScheduled),
                                          new SqlParameter("@CreatedBy", Object.CreatedBy),
                                          new SqlParameter("@CreatedDate", Object.CreatedDate),
                                          new SqlParameter("@ModifiedBy", Object.ModifiedBy),
                                          new SqlParameter("@ModifiedDate", Object.ModifiedDate),

                                          new SqlParameter("@TemplateId", Object.TemplateId),
                                          new SqlParameter("@Name", Object.Name),
                                          new SqlParameter("@IsActive", Object.IsActive),
                                          new SqlParameter("@TextContent", Object.TextContent),
                                          new SqlParameter("@Category", Object.Category),
                                          new SqlParameter("@SampleReminderID", Object.SampleReminderID),
                                          new SqlParameter("@EmailCommuniqueID", Object.EmailCommuniqueID),
                                          new SqlParameter("@IncentiveBatchID", Object.IncentiveBatchID),
                                          new SqlParameter("@Projectid", Object.ProjectID),
                                          new SqlParameter("@SendOutReminderID",Object.SendOutReminderID)
                                        };


                SqlHelper sqlHelper = new SqlHelper();
                SqlCommand command = new SqlCommand("dbo.EmailslogSave");
                command.Parameters.AddRange(Param);
                command.CommandType = CommandType.StoredProcedure;
                objEmail = sqlHelper.GetDataTable(command).Rows[0].ConvertToEntity<PMSBL.Entity.Emails>();
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
            }
            return objEmail;

        }
        /// <summary>
        /// Logs one template send for a panelist through InsertEmailLog. On success this instance's
        /// SourceId holds the new id for a following EmailsStatus call. Returns 1 or 0.
        /// </summary>
        public int Emailslog(int PanelisID, int Templateid, int Templatetype)
        {
            int count = 0;
            try
            {
                PMSBL.Entity.Emailslog tr = new PMSBL.Entity.Emailslog()
                {
                    Id = 0,
                    Panelistid = PanelisID,
                    Templateid = Templateid,
                    Templatetype = Templatetype,
                };
                List<PMSBL.Entity.Emailslog> lstEarning = new List<PMSBL.Entity.Emailslog>();
                lstEarning.Add(tr);
                count = InsertEmailLog(lstEarning);
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
            }

            return count;
        }
        /// <summary>
        /// Records a status for a message's unique id through InsertEmailSent, which pairs it with
        /// the SourceId left by the last InsertEmailLog on this instance, or 0 if none ran.
        /// </summary>
        public int EmailsStatus(string UniqueId,int StatusId)
        {
            int count = 0;
            try
            {
                Emailstatus emailstatus = new Emailstatus()
                {
                    Id = 0,
                    Uniqueid = UniqueId,
                    Status = StatusId
                };
                List<Emailstatus> lstEarning = new List<Emailstatus>();
                lstEarning.Add(emailstatus);
                count = InsertEmailSent(lstEarning);
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
            }

            return count;
        }

        public int InsertEmailLog(List<PMSBL.Entity.Emailslog> lstEmailLog)
        {
            int count = 0;
            DataTable dtlog = lstEmailLog.ConvertToDataTable();
            try
            {
                // @SourceId is an output parameter read back into the SourceId field after the
                // call, which happens only if ExecuteQuery does not throw.
                SqlParameter paramReturnValue = new SqlParameter("@SourceId", SqlDbType.Int);
                
                paramReturnValue.Direction = ParameterDirection.Output;
                SqlCommand command = new SqlCommand("dbo.DMLEmailLog");
                command.CommandType = CommandType.StoredProcedure;
                // This parameter is not marked Structured; SqlClient infers a table-valued
                // parameter from a DataTable value.
                command.Parameters.Add(new SqlParameter("@Emailslog", dtlog));
                command.Parameters.Add(paramReturnValue);
                new SqlHelper().ExecuteQuery(command);
                count = 1;
                SourceId = command.Parameters["@SourceId"].Value.ToIntSafe();
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
            }
            return count;
        }

        /// <summary>
        /// Sends the status rows together with the stored SourceId, so it depends on an earlier
        /// InsertEmailLog on the same instance. Returns 1, or 0 after logging, and never throws.
        /// </summary>
        public int InsertEmailSent(List<Emailstatus> lstEmailLog)
        {
            int count = 0;
            DataTable dtEmailstatus = lstEmailLog.ConvertToDataTable();
            try
            {
                SqlParameter paramSourceId = new SqlParameter("@SourceId", SourceId);
                SqlCommand command = new SqlCommand("IsEmailSent");
                command.Parameters.Add(new SqlParameter("@Emailstatus", dtEmailstatus));
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(paramSourceId);
                new SqlHelper().ExecuteQuery(command);
                count = 1;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
            }
            return count;
        }
        /// <summary>
        /// Records an open event for a unique id and status without using SourceId. Returns 1, or 0
        /// after logging.
        /// </summary>
        public int InsertEmailOpened(string UniqueId,int Status)
        {
            int count = 0;
            try
            {
                SqlParameter paramSourceId = new SqlParameter("@UniqueId", UniqueId);

                SqlCommand command = new SqlCommand("IsEmailOpened");
                command.Parameters.Add(new SqlParameter("@Status", Status));
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(paramSourceId);
                new SqlHelper().ExecuteQuery(command);
                count = 1;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.Log(Ex);
            }
            return count;
        }
    }
}
