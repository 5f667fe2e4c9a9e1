/*
 * Drives the sweepstakes manager end to end against the database: markets are enabled with a
 * ticket price in points, draws are created and linked to markets and prizes, panelists buy
 * tickets with their points, and draws are updated, postponed, deleted, drawn by hand or drawn
 * automatically per region. NewDraw is the usual setup, enabling the market, saving the draw and
 * linking it, while GroupOf reads back the draw-market group id that ticket purchases need.
 * Balance sums active incentive rows directly in SQL, so point checks do not go through the
 * manager under test. Each test makes its own markets and panelists, so lookups filtered by those
 * markets see only that test's draws.
 */
using System;
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    /// <summary>
    /// Sweepstakes: draws with their markets, prizes and frequencies, tickets bought with points,
    /// winners. Draw frequencies (1 Once, 2 Weekly, 3 Monthly), prizes (1 Shopping voucher 100,
    /// 3 Tablet) and countries (1 United Kingdom, 2 India) are starting rows (db/data.sql).
    /// </summary>
    public class ContentSweepStakesTests
    {
        /// <summary>A draw open in the market, where a ticket costs ticketValue points.</summary>
        static int NewDraw(SweepStakesManager manager, Market market, int ticketValue, int threshold = 0, int prizes = 1, int frequency = 1)
        {
            // The status argument 1 is the same status the enabled-market list is filtered by in
            // the market test.
            manager.SaveSweepStakesMarket(market.ID, 1, ticketValue);
            // Dating the draw a week ahead keeps it from being due, so the regional auto-draws
            // leave it Open.
            int drawId = manager.SaveDraw(new SweepStakes { DrawName = Unique("Draw "), DrawDate = DateTime.Now.AddDays(7), DrawFrequencyId = frequency, Threshold = threshold, Prizes = prizes, DrawImage = "draw.png" });
            Assert.NotEqual(0, drawId);
            // Linking one market returns one group row, and that count confirms the link was made.
            Assert.Equal(1, manager.SaveDrawGroup(drawId, market.ID).Rows.Count);
            return drawId;
        }

        static int GroupOf(SweepStakesManager manager, Market market, int drawId)
        {
            // Single fails if the draw has no group in that market, or more than one.
            return Convert.ToInt32(manager.DrawMarketGroupGet(market.ID, drawId).Rows.Cast<DataRow>().Single()["DrawMarketGroupID"]);
        }

        /// <summary>The panelist's points balance as the points tables keep it: earned minus spent.</summary>
        static int Balance(int panelistId) =>
            int.Parse(Sql("SELECT IFNULL(SUM(IF(IsRedemption = 0, Points, -Points)), 0) FROM PanelistIncentive WHERE PanelistId = @p0 AND IsActive = 1", panelistId));

        [Fact]
        public void DrawIsSetUpWithItsMarketsPrizesAndFrequency()
        {
            SweepStakesManager manager = new SweepStakesManager();
            Market market = NewMarket(), second = NewMarket();
            // Ticket price 40 points, threshold 100, two prizes and frequency 3, which is Monthly.
            int drawId = NewDraw(manager, market, 40, 100, 2, 3);
            manager.SaveSweepStakesMarket(second.ID, 1, 60);
            Assert.Equal(1, manager.SaveDrawGroup(drawId, second.ID).Rows.Count);
            // Each call returns the prizes now on the draw; once both are added, Tablet is listed
            // before the voucher.
            manager.SaveDrawPrizeGroup(drawId, 0, 3, 1);
            Assert.Equal(new[] { "Tablet", "Shopping voucher 100" }, Column(manager.SaveDrawPrizeGroup(drawId, 0, 1, 2), "PrizeName"));
            Assert.Contains("Tablet", Column(manager.PrizeGet(), "PrizeName"));
            Assert.Contains("Monthly", Column(manager.DrawFrequencyGet(), "DrawFrequency"));

            // Filtering by the second market finds the draw, and its MarketName holds both
            // markets' names in one field.
            SweepStakes draw = manager.SweepStakesDrawGet(Filter("MarketId", second.ID)).Single();
            Assert.Equal(drawId, draw.DrawID);
            Assert.Equal("Monthly", draw.DrawFrequency);
            Assert.Equal("Open", draw.DrawStatusName);
            Assert.Equal("Global", draw.DrawType);
            Assert.Equal(100, draw.Threshold);
            Assert.Contains(market.MarketName, draw.MarketName);
            Assert.Contains(second.MarketName, draw.MarketName);
            Assert.Contains(manager.SweepStakesDrawAllGet(), d => d.DrawID == drawId);
            Assert.Equal(draw.DrawName, manager.SweepStakesedit(drawId).Rows[0]["DrawName"]);
            // Points come back as text per market; sorting as strings works here because both 40
            // and 60 have two digits.
            Assert.Equal(new[] { "40", "60" }, Column(manager.SweepstakesMarketpoints(drawId), "Points").OrderBy(p => p));
            // With 3, the draw's frequency, the check finds the draw; with 2 it finds nothing.
            Assert.Equal(new[] { drawId.ToString() }, Column(manager.Sweepstakescheck(market.ID, 3), "DrawID"));
            Assert.Empty(manager.Sweepstakescheck(market.ID, 2).Rows);

            int copy = manager.SaveDraw(new SweepStakes { DrawName = Unique("Copy "), DrawDate = DateTime.Now.AddDays(30), DrawFrequencyId = 3 });
            // Market 0 with a third argument copies drawId's markets onto the copy and returns
            // them; the two-argument prize call copies the prizes in the same way.
            Assert.Equal(new[] { market.MarketName, second.MarketName }, Column(manager.SaveDrawGroup(drawId, 0, copy), "MarketName"));
            Assert.Equal(new[] { "Tablet", "Shopping voucher 100" }, Column(manager.SaveDrawPrizeGroup(drawId, copy), "PrizeName"));
        }

        [Fact]
        public void MarketsAreEnabledWithTheirTicketPointsAndDisabled()
        {
            SweepStakesManager manager = new SweepStakesManager();
            Market market = NewMarket();
            // Enabling returns the market's row, with its ticket points as text.
            Assert.Equal("25", Column(manager.SaveSweepStakesMarket(market.ID, 1, 25), "Points").Single());
            string id = market.ID.ToString();
            Assert.Contains(id, Column(manager.SweepStakesMarketGet(), "MarketId"));
            Assert.Contains(id, Column(manager.SweepStakesMarketGet(1), "MarketId"));
            Assert.DoesNotContain(id, Column(manager.SweepStakesMarketGet(2), "MarketId"));
            // GetSweepStakesMarket(1) lists the market only until a draw is linked to it; after
            // that it appears under 0.
            Assert.Contains(id, Column(manager.GetSweepStakesMarket(1), "MarketId"));
            NewDraw(manager, market, 25);
            Assert.DoesNotContain(id, Column(manager.GetSweepStakesMarket(1), "MarketId"));
            Assert.Contains(id, Column(manager.GetSweepStakesMarket(0), "MarketId"));

            // Disabling sets IsEnabled to false, moves the market to the status-2 list and stops
            // its draw from being offered.
            Assert.True(manager.SweepStakesMarketsUpdate(market.ID));
            // Comparing with false needs the column to come back as a bool, not as a number.
            Assert.Equal(false, manager.SweepStakesMarketValueGet(market.ID).Rows[0]["IsEnabled"]);
            Assert.Contains(id, Column(manager.SweepStakesMarketGet(2), "MarketId"));
            Assert.Empty(manager.AvailableDrawsGet(market.ID).Rows);
        }

        [Fact]
        public void TicketsTakeTheirPointsFromTheBalanceAndAreRefusedPastItOrBelowTheThreshold()
        {
            SweepStakesManager manager = new SweepStakesManager();
            Market market = NewMarket();
            // With a 50-point ticket and a threshold of 100, rich (300) can buy, poor (90) is
            // below the threshold, and the third panelist's market has no draw.
            int drawId = NewDraw(manager, market, 50, 100);
            int rich = NewPanelist(market.ID, points: 300), poor = NewPanelist(market.ID, points: 90), elsewhere = NewPanelist(NewMarket().ID, points: 500);

            WASweepstake offer = manager.GetSweepstakes(rich.ToString());
            Assert.True(offer.Status);
            Assert.Equal(GroupOf(manager, market, drawId), offer.DrawMarketGroupID);
            Assert.Equal(50, offer.TicketValue);
            Assert.Equal(300, offer.AvailablePoints);
            Assert.Contains(drawId.ToString(), Column(manager.AvailableDrawsGet(market.ID), "DrawID"));

            // Four tickets at 50 cost 200, leaving 300 - 200 = 100; Tickets holds the ticket codes
            // joined by commas.
            WASweepsTakeSave bought = manager.BuyTicket(rich.ToString(), 4, offer.DrawMarketGroupID);
            Assert.True(bought.Status);
            Assert.Equal(4, bought.Tickets.Split(',').Length);
            Assert.Equal(drawId, bought.DrawId);
            Assert.Equal(offer.DrawName, bought.DrawName);
            Assert.Equal(50, bought.TicketValue);
            Assert.EndsWith("@pms.local", bought.Email);
            Assert.Equal(100, Balance(rich));

            // Three more would cost 3 × 50 = 150 against a balance of 100, so the purchase is
            // refused with both figures in the message and no points are taken.
            WASweepsTakeSave tooMany = manager.BuyTicket(rich.ToString(), 3, offer.DrawMarketGroupID);
            Assert.False(tooMany.Status);
            Assert.Equal("You do not have enough points for 3 tickets: they cost 150 points and your balance is 100 points.", tooMany.Message);
            Assert.Equal(100, Balance(rich));
            // 90 would cover one 50-point ticket, but it is below the threshold of 100, so even a
            // single ticket is refused.
            WASweepsTakeSave belowThreshold = manager.BuyTicket(poor.ToString(), 1, offer.DrawMarketGroupID);
            Assert.False(belowThreshold.Status);
            Assert.StartsWith("You need a balance of at least 100 points", belowThreshold.Message);
            Assert.Equal(90, Balance(poor));
            // A panelist from another market is refused for this draw, is offered no sweepstakes,
            // and an unknown id gives its own message.
            Assert.Equal("This draw is not open in your market.", manager.BuyTicket(elsewhere.ToString(), 1, offer.DrawMarketGroupID).Message);
            Assert.Equal("No Sweepstakes available.", manager.GetSweepstakes(elsewhere.ToString()).Message);
            Assert.Equal("Panelist not found.", manager.GetSweepstakes("0").Message);

            // All codes return one row each, in purchase order; a single code returns just its own
            // row.
            DataTable mine = manager.SweepStakesTicketsGet(drawId, rich, bought.Tickets);
            Assert.Equal(bought.Tickets.Split(','), Column(mine, "Ticket"));
            Assert.Single(manager.SweepStakesTicketsGet(drawId, rich, bought.Tickets.Split(',')[1]).Rows);
            // Each ticket row names the incentive that paid for it; a bonus ticket saved against
            // that incentive joins the draw, giving 4 + 1 = 5 sold.
            int incentiveId = Convert.ToInt32(mine.Rows[0]["PanellistIncentiveID"]);
            Assert.Equal("BONUS-" + drawId, manager.SaveSweepStakesTicket("BONUS-" + drawId, offer.DrawMarketGroupID, incentiveId, 1).Rows[0]["Ticket"]);
            Assert.Equal(5, manager.TicketsSoldGet(drawId).Rows.Count);
        }

        [Fact]
        public void DrawIsUpdatedPostponedAndDeletedGivingTheTicketPointsBack()
        {
            SweepStakesManager manager = new SweepStakesManager();
            Market market = NewMarket();
            int drawId = NewDraw(manager, market, 20);
            int panelist = NewPanelist(market.ID, points: 100);
            // Two tickets at 20 take 40 of the 100 points, leaving 60.
            Assert.True(manager.BuyTicket(panelist.ToString(), 2, GroupOf(manager, market, drawId)).Status);
            Assert.Equal(60, Balance(panelist));

            // The arguments are name, threshold 10, prizes 3 and image, and the read-back below
            // pairs them with those fields.
            Assert.True(manager.SweepStakesDrawUpdate(drawId, "Summer draw", 10, 3, "summer.png"));
            DateTime later = DateTime.Today.AddDays(40);
            // Postponing sets the new date, frequency 2 (Weekly) and the status Postponed.
            Assert.True(manager.PostponeDraw(drawId, later, 2));
            SweepStakes draw = manager.SweepStakesDrawGet(Filter("DrawId", drawId)).Single();
            Assert.Equal(new object[] { "Summer draw", 10, 3, "summer.png", "Postponed", "Weekly", later }, new object[] { draw.DrawName, draw.Threshold, draw.Prizes, draw.DrawImage, draw.DrawStatusName, draw.DrawFrequency, draw.DrawDate });

            // Deleting refunds the 40 ticket points and removes the tickets; the lookup then gives
            // null, not an empty list, and postponing returns false.
            Assert.True(manager.SweepStakesDelete(new SweepStakes { DrawID = drawId }));
            Assert.Null(manager.SweepStakesDrawGet(Filter("DrawId", drawId)));
            Assert.Equal(100, Balance(panelist));
            Assert.Empty(manager.TicketsSoldGet(drawId).Rows);
            Assert.False(manager.PostponeDraw(drawId, later, 2));
        }

        [Fact]
        public void DrawPicksItsWinnersAmongItsOwnTicketsAndOpensTheNextDrawOfItsSeries()
        {
            SweepStakesManager manager = new SweepStakesManager();
            Market market = NewMarket();
            // This draw has two prizes and monthly frequency; the second draw in the same market
            // takes the third panelist's five tickets, which must never win here.
            int drawId = NewDraw(manager, market, 10, 0, 2, 3);
            manager.SaveDrawPrizeGroup(drawId, 0, 3, 1);
            manager.SaveDrawPrizeGroup(drawId, 0, 1, 2);
            int otherDraw = NewDraw(manager, market, 10);
            int group = GroupOf(manager, market, drawId), otherGroup = GroupOf(manager, market, otherDraw);
            int[] panelists = { NewPanelist(market.ID, points: 100), NewPanelist(market.ID, points: 100), NewPanelist(market.ID, points: 100) };
            Assert.True(manager.BuyTicket(panelists[0].ToString(), 3, group).Status);
            Assert.True(manager.BuyTicket(panelists[1].ToString(), 1, group).Status);
            Assert.True(manager.BuyTicket(panelists[2].ToString(), 5, otherGroup).Status);
            // Only this draw's four tickets: three from the first panelist and one from the
            // second.
            string[] tickets = Column(manager.TicketsSoldGet(drawId), "Ticket");

            // Two prizes give two winners, both with tickets from this draw and both different
            // panelists, so the panelist holding 3 of the 4 tickets wins once.
            DataTable winners = manager.ExecuteDraw(drawId);
            Assert.Equal(2, winners.Rows.Count);
            Assert.All(Column(winners, "Ticket"), t => Assert.Contains(t, tickets));
            Assert.Equal(new[] { panelists[0], panelists[1] }.Select(p => p.ToString()).OrderBy(p => p), Column(winners, "PanelistId").OrderBy(p => p));
            Assert.Equal(new[] { "Tablet", "Shopping voucher 100" }, Column(winners, "PrizeName"));
            // A second run returns the same winners instead of drawing again, and PrizeDraw reads
            // the same winners back.
            Assert.Equal(Column(winners, "Ticket"), Column(manager.ExecuteDraw(drawId), "Ticket"));
            Assert.Equal(Column(winners, "Ticket"), Column(manager.PrizeDraw(drawId), "Ticket"));
            // Of the four tickets, two are Won and two Not won, while the other draw's tickets
            // stay Active.
            Assert.Equal(new[] { "Not won", "Not won", "Won", "Won" }, Column(manager.TicketsSoldGet(drawId), "TicketStatus").OrderBy(s => s));
            Assert.All(Column(manager.TicketsSoldGet(otherDraw), "TicketStatus"), s => Assert.Equal("Active", s));

            DataRow past = manager.PastDrawGet(drawId).Rows.Cast<DataRow>().Single();
            // The drawn draw reports 4 tickets sold and 2 winners.
            Assert.Equal(new object[] { "Drawn", 4, 2 }, new object[] { past["DrawStatusName"], Convert.ToInt32(past["TicketsSold"]), Convert.ToInt32(past["Winners"]) });
            DataRow next = manager.CurrentDrawGet(drawId).Rows.Cast<DataRow>().Single();
            // Drawing opened a follow-on draw whose ParentDrawId is this draw and whose date is
            // one month later, matching frequency 3.
            Assert.Equal(drawId, Convert.ToInt32(next["ParentDrawId"]));
            Assert.Equal(((DateTime)past["DrawDate"]).AddMonths(1), next["DrawDate"]);
            // The follow-on draw carries the same prizes and is offered in the market.
            Assert.Equal(new[] { "Tablet", "Shopping voucher 100" }, Column(manager.SaveDrawPrizeGroup(Convert.ToInt32(next["DrawID"])), "PrizeName"));
            Assert.Contains(next["DrawID"].ToString(), Column(manager.AvailableDrawsGet(market.ID), "DrawID"));
        }

        [Fact]
        public void EachRegionDrawsItsOwnDrawsOnceTheirDateHasCome()
        {
            SweepStakesManager manager = new SweepStakesManager();
            // Each region code is paired with its own auto-draw method, and countries are found by
            // that code.
            var regions = new (string Code, Func<DataTable> AutoDraw)[] { ("GB", manager.AutoDrawGlobal), ("IN", manager.AutoDrawIndia), ("CN", manager.AutoDrawChina), ("BR", manager.AutoDrawBrazil), ("MX", manager.AutoDrawMexico) };
            var draws = regions.Select(r =>
            {
                Market market = NewMarket(new CountryManager().GetCountry().Single(c => c.CountryCode == r.Code).ID);
                int drawId = NewDraw(manager, market, 10);
                Assert.True(manager.BuyTicket(NewPanelist(market.ID, points: 10).ToString(), 1, GroupOf(manager, market, drawId)).Status);
                // An hour in the past makes the draw due, and it stays Postponed until its
                // region's auto-draw runs.
                Assert.True(manager.PostponeDraw(drawId, DateTime.Now.AddHours(-1), 1));
                return drawId.ToString();
            }).ToArray();
            // A draw a week ahead in another market is not due, so no auto-draw touches it.
            int notDue = NewDraw(manager, NewMarket(), 10);

            // Regions are drawn in order, so after the i-th auto-draw the draws 0 to i are Drawn
            // and the rest still Postponed.
            for (int i = 0; i < regions.Length; i++)
            {
                string[] drawn = Column(regions[i].AutoDraw(), "DrawId");
                Assert.Contains(draws[i], drawn);
                Assert.Empty(draws.Skip(i + 1).Intersect(drawn));
                // E.g. after the second region (i = 1) the expected statuses are Drawn, Drawn,
                // Postponed, Postponed, Postponed.
                Assert.Equal(draws.Select((d, j) => j <= i ? "Drawn" : "Postponed"), draws.Select(d => manager.SweepStakesDrawGet(Filter("DrawId", int.Parse(d))).Single().DrawStatusName));
            }
            Assert.Equal("Open", manager.SweepStakesDrawGet(Filter("DrawId", notDue)).Single().DrawStatusName);
        }
    }
}
