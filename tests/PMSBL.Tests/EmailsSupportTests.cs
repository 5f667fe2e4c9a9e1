using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;

namespace PMSBL.Tests
{
    /// <summary>
    /// What the e-mail tests share: unique names, the HTML body folder under appSettings "filepath"
    /// and the Maildir (appSettings "MailDir") where the local mail server keeps what arrives.
    /// </summary>
    static class EmailsSupport
    {
        static EmailsSupport()
        {
            // The mail server keeps a Maildir only where tmp, new and cur exist; it makes them only
            // when it makes the folder itself.
            foreach (string sub in new[] { "tmp", "new", "cur" })
            {
                Directory.CreateDirectory(Path.Combine(ConfigurationManager.AppSettings["MailDir"], sub));
            }
        }

        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>The folder the code writes and reads the HTML bodies in, made if missing.</summary>
        public static string HtmlFolder()
        {
            string folder = Path.Combine(ConfigurationManager.AppSettings["filepath"], "htmlfile");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A new market of that name (MarketManager); returns its id.</summary>
        public static int NewMarket(string name)
        {
            PMSBL.Manager.MarketManager markets = new PMSBL.Manager.MarketManager();
            if (!markets.SaveMarket(new PMSBL.Entity.Market { MarketName = name, Country = new PMSBL.Entity.Country { ID = 1 }, IsActive = true }))
            {
                throw new InvalidOperationException("market " + name + " not saved");
            }
            return markets.MarketSearchByName(name).Where(m => m.MarketName == name).Max(m => m.ID);
        }

        /// <summary>
        /// Runs SQL on a table another area owns and whose manager cannot save here yet (a panelist,
        /// a sample's panelist, a send-out's panelist, points); returns the first cell as text.
        /// </summary>
        public static string Sql(string sql, params object[] values)
        {
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sql);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return new PMSDAL.SqlHelper().ExecuteScalar(command);
        }

        /// <summary>A new panelist (table Panelist) with an address of its own; returns its id.</summary>
        public static int NewPanelist(string firstName, int? marketId = null)
        {
            return int.Parse(Sql("INSERT INTO Panelist (FirstName, LastName, Email, MarketId, CreatedDate) VALUES (@p0, 'Tester', @p1, @p2, NOW()); SELECT LAST_INSERT_ID();",
                firstName, Unique(firstName.ToLower()) + "@pms.local", (object)marketId ?? DBNull.Value));
        }

        /// <summary>A sender account (EmailSenderManager) whose row sends through the local mail server.</summary>
        public static PMSBL.Entity.EmailSender NewSender()
        {
            return new PMSBL.Manager.EmailSenderManager().Save(new PMSBL.Entity.EmailSender { SenderName = Unique("Sender "), SenderEmail = Unique("sender") + "@pms.local",
                UserName = "x", Password = "x", Host = "127.0.0.1", Port = 2525, IsActive = true });
        }

        /// <summary>The raw text of the one message whose text holds marker, waiting for it to arrive.</summary>
        public static string Message(string marker)
        {
            string folder = Path.Combine(ConfigurationManager.AppSettings["MailDir"], "new");
            for (int i = 0; i < 50; i++)
            {
                if (Directory.Exists(folder))
                {
                    string[] found = Directory.GetFiles(folder).Select(File.ReadAllText).Where(m => m.Contains(marker)).ToArray();
                    if (found.Length > 0)
                    {
                        return found.Length == 1 ? found[0] : throw new InvalidOperationException(found.Length + " messages hold " + marker);
                    }
                }
                Thread.Sleep(100);
            }
            return null;
        }
    }
}
