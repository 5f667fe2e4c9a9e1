/*
 * xUnit tests that drive the mail layer end to end: the EmailManager send forms, the HTML body
 * files they read, sender account lookups, and the failed-send queue with its resend. Each test
 * gives its mail a subject from Unique and reads the delivered text back with Message, so
 * assertions match on subject rather than on recipient. Template bodies are written as .html files
 * into HtmlFolder() before any send that needs them, and the "filepath" app setting names that
 * folder for the overloads that take it. The constructor loads settings before each test, and one
 * test swaps the shared PMSLIBCommon mail setting and restores it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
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
    public class EmailsSendTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so GetSettings runs before each one; its
        /// return value is discarded.
        /// </summary>
        public EmailsSendTests()
        {
            // What the program does at its start: the shared mail settings come from the settings.
            new SettingsManager().GetSettings();
        }

        /// <summary>
        /// The "#ToName#" key matches the token in the template bodies, so "Ann Smith" turns "Dear
        /// #ToName#, welcome." into "Dear Ann Smith, welcome.".
        /// </summary>
        static ListDictionary Replacements(string name)
        {
            return new ListDictionary { { "#ToName#", name } };
        }

        /// <summary>A template whose body file is written under filepath as the code names it.</summary>
        static EmailTemplate TemplateWithBody(string fileName = null)
        {
            string name = Unique("Template ");
            EmailTemplate template = new EmailTemplate { TemplateName = name, Sender = "panel@pms.local", Subject = Unique("Subject "), Content = "<p>Dear #ToName#, welcome.</p>", TextContent = "Dear #ToName#" };
            // The file is named after the template name with spaces removed unless a file name is
            // given, e.g. "Template x" gives "Templatex.html"; tests pass a guid here and the same
            // guid to SendMail so the send finds this file.
            File.WriteAllText(Path.Combine(HtmlFolder(), (fileName ?? name.Replace(" ", "")) + ".html"), template.Content);
            return template;
        }

        [Fact]
        public void EverySmtpFormDeliversTheTemplateWithItsPlaceholdersReplaced()
        {
            EmailManager manager = new EmailManager();
            EmailTemplate byName = TemplateWithBody();
            // This form takes no file name, so the body must sit under the space-stripped template
            // name.
            Assert.True(manager.SendMail("ann@pms.local", "plain", byName, Replacements("Ann Smith")));
            Assert.Contains("Dear Ann Smith, welcome.", Message(byName.Subject));

            string guid = Guid.NewGuid().ToString();
            EmailTemplate byGuid = TemplateWithBody(guid);
            Assert.True(manager.SendMail("bob@pms.local", "plain", byGuid, Replacements("Bob Jones"), guid));
            Assert.Contains("Dear Bob Jones, welcome.", Message(byGuid.Subject));

            string guid2 = Guid.NewGuid().ToString();
            EmailTemplate withError = TemplateWithBody(guid2);
            string error;
            // The overload with an out error and a reference number reports success with an empty
            // error string.
            Assert.True(manager.SendMail("cy@pms.local", "plain", withError, Replacements("Cy Young"), guid2, out error, 7));
            Assert.Equal(string.Empty, error);
            Assert.Contains("Dear Cy Young, welcome.", Message(withError.Subject));

            EmailTemplate faq = TemplateWithBody();
            string faqSubject = Unique("FAQ answer ");
            // The FAQ form takes its subject separately, so the message is looked up by faqSubject
            // and not by the template's subject.
            Assert.True(manager.SendMailFAQ("dee@pms.local", faqSubject, "plain", faq, Replacements("Dee Lane")));
            Assert.Contains("Dear Dee Lane, welcome.", Message(faqSubject));

            string plainSubject = Unique("Plain FAQ ");
            // No template or replacements here: the text and sender are passed directly.
            Assert.True(manager.SendFAQMail("eve@pms.local", plainSubject, "Just text", "panel@pms.local"));
            Assert.Contains("Just text", Message(plainSubject));

            Emails pe = new Emails { Name = Unique("PE mail "), Subject = Unique("PE subject "), Sender = "panel@pms.local", Content = "<p>Hello #ToName#</p>" };
            // SendMailPE reads a body file, so GenerateEmail must write it into the filepath
            // folder first.
            Assert.True(manager.GenerateEmail(pe.Name, pe.Content, ConfigurationManager.AppSettings["filepath"]));
            Assert.True(manager.SendMailPE("fay@pms.local", "plain", pe, Replacements("Fay Hill")));
            Assert.Contains("Hello Fay Hill", Message(pe.Subject));
        }

        [Fact]
        public void AmazonSesFormsSendThroughTheSesClient()
        {
            EmailManager manager = new EmailManager();
            string subject = Unique("SES ");
            string messageId;
            object response = manager.SendMailByAmazonAWS("gus@pms.local", subject, "<b>SES body</b>", out messageId);
            Assert.NotNull(response);
            Assert.NotEqual(string.Empty, messageId);
            string message = Message(subject);
            Assert.Contains("SES body", message);
            Assert.Contains("noreply@pms.local", message);
            Assert.Contains(messageId, message);

            EmailTemplate template = new EmailTemplate { Subject = Unique("SES template "), Sender = "panel@pms.local", TextContent = "<i>SES text content</i>" };
            // The asserted body comes from the template's TextContent; no body file is written for
            // this template.
            Assert.True(manager.sendmailusingAmazon("hal@pms.local", "plain", template, Replacements("Hal"), "unused"));
            Assert.Contains("SES text content", Message(template.Subject));

            EmailScheduleData batch = new EmailScheduleData { Subject = Unique("SES batch "), SenderEmail = "batch@pms.local" };
            // The batch form takes its subject and sender from the EmailScheduleData, and the same
            // messageId variable is reused for its ID.
            Assert.True(manager.SendMails("ivy@pms.local", "<p>Batch body for Ivy</p>", batch, Replacements("Ivy"), null, null, null, out messageId));
            Assert.Contains(messageId, Message(batch.Subject));
        }

        [Fact]
        public void HtmlBodyFilesAreWrittenAndDeleted()
        {
            EmailManager manager = new EmailManager();
            string folder = HtmlFolder();
            Emails email = new Emails { Name = Unique("Body file "), Content = "<p>first</p>" };
            string file = Path.Combine(folder, email.Name.Replace(" ", "") + ".html");
            // The entity overload writes Content to the space-stripped name; the three-argument
            // overload then overwrites the same file.
            Assert.True(manager.GenerateEmail(email));
            Assert.Equal("<p>first</p>", File.ReadAllText(file));
            Assert.True(manager.GenerateEmail(email.Name, "<p>second</p>", ConfigurationManager.AppSettings["filepath"]));
            Assert.Equal("<p>second</p>", File.ReadAllText(file));
            Assert.True(manager.DeleteGeneratedMail(email.Name));
            Assert.False(File.Exists(file));
            // A second delete returns false once the file is gone, and a name that climbs out of
            // the folder is rejected with ArgumentException.
            Assert.False(manager.DeleteGeneratedMail(email.Name));
            Assert.Throws<ArgumentException>(() => manager.DeleteGeneratedMail("../../escape"));
        }

        [Fact]
        public void SenderAccountsAreSavedAndFoundByIdNameAndAddress()
        {
            EmailSender sender = NewSender();
            EmailSenderManager manager = new EmailSenderManager();
            Assert.Contains(manager.EmailSenderGet(), s => s.ID == sender.ID);
            Assert.Equal(sender.SenderEmail, manager.GetBySenderID(sender.ID.ToString()).SenderEmail);
            Assert.Equal(sender.ID, manager.GetBySenderName(sender.SenderName).ID);
            EmailSender byEmail = manager.GetByEmail(sender.SenderEmail);
            Assert.Equal(2525, byEmail.Port);
            Assert.Equal("127.0.0.1", new EmailManager().GetSmtpClient(byEmail).Host);
            // An address with no saved account yields null rather than an exception.
            Assert.Null(manager.GetByEmail(Unique("nobody") + "@pms.local"));
        }

        [Fact]
        public void AFailedSendIsQueuedAndItsResendArrives()
        {
            EmailManager manager = new EmailManager();
            EmailSender sender = NewSender();
            string guid = Guid.NewGuid().ToString();
            EmailTemplate template = TemplateWithBody(guid);
            template.Sender = sender.SenderEmail;
            string error;
            string setting = PMSLIBCommon.InterlAppMailSetting;
            // Port 9 on the local host makes the send fail; the finally block restores the static
            // setting so later tests are unaffected.
            PMSLIBCommon.InterlAppMailSetting = "Host:127.0.0.1;Port:9;Username:x;Password:x;EnableSsl:false";
            try
            {
                Assert.False(manager.SendMail("jo@pms.local", "plain", template, Replacements("Jo Kim"), guid, out error, 4711));
            }
            finally
            {
                PMSLIBCommon.InterlAppMailSetting = setting;
            }
            // A failed send returns false, fills error, and stores a failed record carrying
            // reference 4711, the recipient and the sender account.
            Assert.NotEqual(string.Empty, error);

            PMSLIB.Enumerations.EmailStatus failedStatus = (PMSLIB.Enumerations.EmailStatus)102, resentStatus = (PMSLIB.Enumerations.EmailStatus)101;
            EmailFailed failed = manager.EmailsFailedGet(failedStatus).Single(f => f.MailSubject == template.Subject);
            Assert.Equal(4711, failed.ReferenceID);
            Assert.Equal("jo@pms.local", failed.ToMail);
            Assert.Equal(sender.ID, failed.emailSender.ID);
            // The resend rebuilds the body from the template's file in the filepath folder and
            // sends from the stored sender's address.
            Assert.True(manager.SendMail(failed, ConfigurationManager.AppSettings["filepath"], template.TemplateName));
            string message = Message(template.Subject);
            Assert.Contains("Dear Jo Kim, welcome.", message);
            Assert.Contains(sender.SenderEmail, message);

            // The update reports one changed row; the record then leaves the failedStatus list and
            // shows under resentStatus with SendOccurrence 1.
            Assert.Equal(1, manager.UpdateEmailFailedStatus(new List<EmailFailedStatus> { new EmailFailedStatus { ID = failed.ID, StatusId = 101 } }));
            // The ?? guards against EmailsFailedGet returning null when no records match.
            Assert.DoesNotContain(manager.EmailsFailedGet(failedStatus) ?? new List<EmailFailed>(), f => f.ID == failed.ID);
            Assert.Equal((short)1, manager.EmailsFailedGet(resentStatus).Single(f => f.ID == failed.ID).SendOccurrence);

            // A failed email whose sender has no configuration goes out from its stored Sender by the default client.
            manager.EmailsFailedSave("<p>" + guid + "</p>", guid, "jo@pms.local", "unset@pms.local", 4712, "Unset " + guid);
            // The record is found by its unique subject, since the status list may hold records
            // from other tests.
            EmailFailed unset = manager.EmailsFailedGet(failedStatus).Single(f => f.MailSubject == "Unset " + guid);
            Assert.True(manager.SendMail(unset, ConfigurationManager.AppSettings["filepath"], template.TemplateName));
            Assert.Contains("unset@pms.local", Message("Unset " + guid));
        }
    }
}
