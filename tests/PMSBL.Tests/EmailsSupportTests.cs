using System.Configuration;
using System.IO;

namespace PMSBL.Tests
{
    /// <summary>What the e-mail tests share besides TestData: the HTML body folder under appSettings "filepath", sender accounts.</summary>
    static class EmailsSupport
    {
        /// <summary>The folder the code writes and reads the HTML bodies in, made if missing.</summary>
        public static string HtmlFolder()
        {
            string folder = Path.Combine(ConfigurationManager.AppSettings["filepath"], "htmlfile");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A sender account (EmailSenderManager) whose row sends through the local mail server.</summary>
        public static PMSBL.Entity.EmailSender NewSender()
        {
            return new PMSBL.Manager.EmailSenderManager().Save(new PMSBL.Entity.EmailSender { SenderName = TestData.Unique("Sender "), SenderEmail = TestData.Unique("sender") + "@pms.local",
                UserName = "x", Password = "x", Host = "127.0.0.1", Port = 2525, IsActive = true });
        }
    }
}
