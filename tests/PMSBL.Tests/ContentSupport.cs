using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;

namespace PMSBL.Tests
{
    /// <summary>
    /// What the content and sweepstakes tests share: unique names, a market of their own, panelists
    /// with points (tables of the panelists area, whose managers cannot save them here yet) and the
    /// Maildir (appSettings "MailDir") where the local mail server keeps what arrives.
    /// </summary>
    static class ContentSupport
    {
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        public static List<KeyValuePair<string, object>> Filter(string key, object value)
        {
            return new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(key, value) };
        }

        /// <summary>A new market of the country countryId (starting rows: 1 United Kingdom, 2 India).</summary>
        public static Market NewMarket(int countryId = 1)
        {
            MarketManager manager = new MarketManager();
            string name = Unique("Market ");
            Assert.True(manager.SaveMarket(new Market { MarketName = name, Country = new Country { ID = countryId }, IsActive = true }));
            return manager.MarketSearchByName(name).Single();
        }

        public static string Sql(string sql, params object[] values)
        {
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sql);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return new PMSDAL.SqlHelper().ExecuteScalar(command);
        }

        /// <summary>A panelist of the market who has earned points; returns its id.</summary>
        public static int NewPanelist(int marketId, int points)
        {
            int id = int.Parse(Sql("INSERT INTO Panelist (FirstName, LastName, Email, MarketId, LanguageId, CreatedDate) VALUES (@p0, 'Tester', @p1, @p2, 1, NOW()); SELECT LAST_INSERT_ID();",
                Unique("Pat"), Unique("pat") + "@pms.local", marketId));
            Sql("INSERT INTO PanelistIncentive (PanelistId, Points, TransactionDate, IsRedemption, Source, CreatedDate) VALUES (@p0, @p1, NOW(), 0, 'Survey', NOW())", id, points);
            return id;
        }

        /// <summary>The panelist's points balance as the points tables keep it: earned minus spent.</summary>
        public static int Balance(int panelistId)
        {
            return int.Parse(Sql("SELECT IFNULL(SUM(IF(IsRedemption = 0, Points, -Points)), 0) FROM PanelistIncentive WHERE PanelistId = @p0 AND IsActive = 1", panelistId));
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
                        return found.Single();
                    }
                }
                Thread.Sleep(100);
            }
            return null;
        }

        public static void MailDirReady()
        {
            // The mail server keeps a Maildir only where tmp, new and cur exist.
            foreach (string sub in new[] { "tmp", "new", "cur" })
            {
                Directory.CreateDirectory(Path.Combine(ConfigurationManager.AppSettings["MailDir"], sub));
            }
        }
    }
}
