<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="PMSBL.Manager" %>
<%--
    The client version of a bid, as ClientVersionManager.GetClientData reads it: ClientVersion.aspx?BidId=<bid id>
    (appSettings ClientPagePath + the bid's id, which BidManager's client-version mail downloads) or ?UniqueId=<the bid's
    unique id>. Links to files start with ../../, which the mail turns into appSettings ExcelDownloadPath.
--%>
<script runat="server">
    protected DataSet Data = new DataSet();
    protected int TypeOfStudy;

    protected void Page_Load(object sender, EventArgs e)
    {
        string uniqueId = Request.QueryString["UniqueId"];
        int bidId;
        if (string.IsNullOrEmpty(uniqueId) && int.TryParse(Request.QueryString["BidId"], out bidId))
        {
            uniqueId = new BidManager().GetUniqueId(bidId);
        }
        if (!string.IsNullOrEmpty(uniqueId))
        {
            Data = new ClientVersionManager().GetClientData(uniqueId, ref TypeOfStudy);
        }
        if (Data.Tables.Count == 0 || Data.Tables[0].Rows.Count == 0)
        {
            Response.StatusCode = 404;
        }
    }

    protected static string H(object value)
    {
        return HttpUtility.HtmlEncode(Convert.ToString(value));
    }

    protected static bool Flag(DataRow row, string column)
    {
        return row[column] != DBNull.Value && Convert.ToBoolean(row[column]);
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Client version</title>
    <style>
        body { font-family: Arial, sans-serif; font-size: 13px; }
        table { border-collapse: collapse; margin-bottom: 16px; }
        th, td { border: 1px solid #999; padding: 4px 8px; text-align: left; }
        th { background: #e8e8e8; }
    </style>
</head>
<body>
<% if (Response.StatusCode == 404) { %>
    <p>No client version was found for this bid.</p>
<% } else {
       DataRow bid = Data.Tables[0].Rows[0];
       DataRow totals = Data.Tables[3].Rows.Count > 0 ? Data.Tables[3].Rows[0] : null; %>
    <h1><%= H(bid["OppurtunityName"]) %></h1>
    <table>
        <tr><th>Client</th><td><%= H(bid["ClientName"]) %></td></tr>
        <tr><th>Bid</th><td><%= H(bid["BidID"]) %> (revision <%= H(bid["RevisionNo"]) %>)</td></tr>
        <tr><th>Type of study</th><td><%= TypeOfStudy %></td></tr>
        <tr><th>Description</th><td><%= H(bid["RfpDescription"]) %></td></tr>
        <tr><th>Bid executive</th><td><%= H(bid["BidExecutiveName"]) %> <%= H(bid["BidExecutiveEmail"]) %></td></tr>
        <% if (bid["ClientFileName"] != DBNull.Value && Convert.ToString(bid["ClientFileName"]) != "") { %>
        <tr><th>File</th><td><a href="../../<%= H(bid["ClientFileName"]) %>"><img src="../../images/download.jpg" alt="download" /></a></td></tr>
        <% } %>
    </table>

    <h2>Data collection</h2>
    <table>
        <tr><th>Market</th><th>Audience</th><th>Incidence (%)</th><th>Length (min)</th><th>Completes</th><th>Feasible</th>
            <% if (Flag(bid, "ShowDataCollectionCosts")) { %><th>CPI</th><th>Total</th><% } %><th>Field time</th></tr>
        <% foreach (DataRow row in Data.Tables[1].Rows) { %>
        <tr><td><%= H(row["MarketName"] == DBNull.Value ? row["MarketID"] : row["MarketName"]) %></td><td><%= H(row["AudienceSegment"]) %></td>
            <td><%= H(row["IR"]) %></td><td><%= H(row["LOIinminutes"]) %></td><td><%= H(row["CompletesRequired"]) %></td>
            <td><%= H(row["Feasibility"]) %></td>
            <% if (Flag(bid, "ShowDataCollectionCosts")) { %><td><%= H(row["CPI"]) %></td><td><%= H(row["TotalCosts"]) %></td><% } %>
            <td><%= H(row["FieldTime"]) %></td></tr>
        <% } %>
    </table>

    <% if (Data.Tables[2].Rows.Count > 0) { %>
    <h2>Other activities</h2>
    <table>
        <tr><th>Cost type</th><th>Markets</th><th>Completes</th><th>Details</th><th>Total</th><th>Field time</th></tr>
        <% foreach (DataRow row in Data.Tables[2].Rows) { %>
        <tr><td><%= H(row["CostTypeID"]) %></td><td><%= H(row["NumberOfMarkets"]) %></td><td><%= H(row["NoOfCompletes"]) %></td>
            <td><%= H(row["TranslationText"]) %></td><td><%= H(row["TotalCost"]) %></td><td><%= H(row["FieldTime"]) %></td></tr>
        <% } %>
    </table>
    <p><%= H(bid["OtherActivitiesComments"]) %></p>
    <% } %>

    <% if (totals != null) { %>
    <table>
        <% if (Flag(bid, "ShowDataCollectionCosts")) { %><tr><th>Data collection</th><td><%= H(totals["DataCollectionCosts"]) %></td></tr><% } %>
        <tr><th>Other activities</th><td><%= H(totals["OtherCosts"]) %></td></tr>
        <% if (Flag(bid, "ShowGrandTotal")) { %><tr><th>Grand total</th><td><%= H(totals["GrandTotal"]) %></td></tr><% } %>
        <% if (Flag(bid, "ShowCompositeCPI")) { %><tr><th>Composite CPI</th><td><%= H(totals["CompositeCPI"]) %></td></tr><% } %>
    </table>
    <% } %>
    <p><%= H(bid["Comments"]) %></p>
<% } %>
</body>
</html>
