/*
 * Records a project closure with its invoice, adds two vendor cost rows under it, and reads both
 * back through the same operations class. The id returned by insertclosure is found again by
 * invoice number and serves as the parent of both cost rows, while the two read methods take the
 * project id.
 */
using System;
using System.Data;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    public class ClosureTests
    {
        [Fact]
        public void ClosureAndVendorCostsAreRecordedAndReadBack()
        {
            opBAL op = new opBAL();
            int projectId = NewProject().ID;
            string invoice = "INV-" + projectId;
            DateTime date = new DateTime(2026, 3, 1);

            int closureId = op.insertclosure(projectId, invoice, date, 1500.5, "USD", 120, 12.5, "closed", 900, "USD", 300, "USD", 100, "USD", 50, "USD", 20, "USD", 7, date);
            Assert.True(closureId > 0);
            Assert.Equal(closureId, op.getClosureid(invoice));
            // An unknown invoice number gives 0 rather than an error.
            Assert.Equal(0, op.getClosureid("INV-none-" + projectId));

            Assert.True(op.insertVcost(closureId, projectId, 11, 4.5, "USD", 100, 450, 7, date) > 0);
            Assert.True(op.insertVcost(closureId, projectId, 12, 5.5, "EUR", 20, 110, 7, date) > 0);

            DataTable closure = op.ProjectClosuredetails(projectId);
            Assert.Single(closure.Rows);
            Assert.Equal(invoice, closure.Rows[0]["InvoiceNumber"]);
            Assert.Equal(1500.5, Convert.ToDouble(closure.Rows[0]["InvoiceAmount"]));

            DataTable costs = op.Vendorcostdetails(projectId);
            Assert.Equal(2, costs.Rows.Count);
            // The check relies on rows coming back in insertion order: the USD cost of 450 first,
            // the EUR row second.
            Assert.Equal(450.0, Convert.ToDouble(costs.Rows[0]["Cost"]));
            Assert.Equal("EUR", costs.Rows[1]["CPICurrency"]);
        }
    }
}
