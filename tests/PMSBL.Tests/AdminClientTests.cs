/*
 * End-to-end tests of the client and RFP account managers against the database. The first test
 * creates a market, adds a client there and another in market 1, then renames the client through
 * the same add call, reads it through several list methods and deletes it. The second saves an RFP
 * client twice under one parent and region but with different offices. It then checks that both
 * saves land on one account, reads the account back and lists its office locations. Names come
 * from Unique so that each run has its own rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    /// <summary>
    /// Clients per market, client accounts for RFPs and their office locations.
    /// </summary>
    public class AdminClientTests
    {
        [Fact]
        public void ClientsOfAMarketAreSavedListedAndDeleted()
        {
            MarketManager markets = new MarketManager();
            string marketName = Unique("Client market ");
            Assert.True(markets.SaveMarket(new Market { MarketName = marketName, Country = new Country { ID = 1 }, IsActive = true }));
            // Single makes the test fail if the new market name matches no market or more than
            // one.
            int marketId = markets.MarketSearchByName(marketName).Single().ID;

            ClientManager manager = new ClientManager();
            string name = Unique("Client ");
            int id = manager.ClientAdd(new Client { ClientName = name, MarketId = marketId, IsActive = true });
            Assert.NotEqual(0, id);
            // A second client is put in market 1 so that the market-scoped reads below must leave
            // it out: ClientGet by MarketId has to return exactly the one client.
            Assert.NotEqual(0, manager.ClientAdd(new Client { ClientName = Unique("Other client "), MarketId = 1, IsActive = true }));

            Client client = manager.ClientGet(new Client { MarketId = marketId }).Single();
            Assert.Equal(name, client.ClientName);
            client.ClientName = name + " renamed";
            // Passing a client that already carries an ID updates that row, so ClientAdd returns
            // the same id instead of a new one.
            Assert.Equal(id, manager.ClientAdd(client));
            Assert.Equal(client.ClientName, manager.ClientGet(Filter("ID", id)).Single().ClientName);
            // GetSeedValue yields id-string keys and name values, and for this market exactly one
            // pair, for example "57:Client ab renamed".
            Assert.Equal(new[] { id.ToString() + ":" + client.ClientName }, manager.GetSeedValue(marketId).Select(p => p.Key + ":" + p.Value));
            Assert.Contains(manager.ClientIDNameBind(), p => p.Key == id.ToString());
            Assert.Contains(manager.ClientBindGrid().Select(), r => Convert.ToInt32(r["ID"]) == id && r["MarketName"].ToString() == marketName);

            Assert.Equal(1, manager.DeleteClient(id));
            // With no rows left, ClientGet gives null rather than an empty list, while
            // GetSeedValue gives an empty sequence.
            Assert.Null(manager.ClientGet(new Client { MarketId = marketId }));
            Assert.Empty(manager.GetSeedValue(marketId));
            Assert.DoesNotContain(manager.ClientIDNameBind(), p => p.Key == id.ToString());
        }

        [Fact]
        public void RfpClientMakesAnAccountWithItsOfficeLocations()
        {
            AccountEntityManager manager = new AccountEntityManager();
            string parent = Unique("Parent ");
            AccountEntityRequest request = new AccountEntityRequest
            {
                OriginParentName = parent, Region = "Europe", AccountManager = Unique("Manager "), ADLead = Unique("Lead "),
                AccountFocus = "Oncology", City = "London", OfficeLocation = "London HQ", ClientName = "Jane Client",
                EmailId = "jane@client.example", CreatedBy = "7", SalesOwner = Unique("Sales "), Designation = "Director", PhoneNumber = "+44 20 0000"
            };
            // SaveRfpClient returns two tables: the first holds the AccountEntityID and the second
            // the saved client row.
            DataSet saved = manager.SaveRfpClient(request);
            Assert.Equal(2, saved.Tables.Count);
            int accountId = Convert.ToInt32(saved.Tables[0].Rows[0]["AccountEntityID"]);
            Assert.Equal("Jane Client", saved.Tables[1].Rows[0]["ClientName"]);

            request.OfficeLocation = "Manchester";
            request.City = "Manchester";
            // The same parent and region lead back to the same account id. Only the office and
            // city changed, and that adds an office location rather than a new account.
            Assert.Equal(accountId, Convert.ToInt32(manager.SaveRfpClient(request).Tables[0].Rows[0]["AccountEntityID"]));

            AccountEntity account = manager.autofillbasedonaccountentity(accountId);
            // The account name is made as parent, a dash, then region, for example "Parent x1 -
            // Europe".
            Assert.Equal(parent + " - Europe", account.AccountEntityName);
            Assert.Equal(parent, account.OriginParentName);
            Assert.Equal("Europe", account.AccountRegionName);
            Assert.Equal(request.AccountManager, account.AccountManagerName);
            Assert.Equal(request.ADLead, account.AccountLeadName);
            Assert.Equal(request.SalesOwner, account.SalesLead);
            // A newly made account starts unapproved, with Isapproved equal to 0.
            Assert.Equal(0, account.Isapproved);
            Assert.Contains(manager.FillaccountentityfromDB(), a => a.AccountEntityID == accountId && a.OriginParentID == account.OriginParentID);

            List<OfficeLocations> offices = new OfficeLocationManager().GetOfficeLocations(accountId);
            // Both offices are kept, and they are compared in saving order, London HQ first.
            Assert.Equal(new[] { "London HQ", "Manchester" }, offices.Select(o => o.OfficeLocation));
            Assert.All(offices, o => Assert.Equal(accountId, o.AccountEntityId));
        }
    }
}
