<%@ Application Language="C#" %>
<%-- The web application's start: loads the settings (mail settings among them) into PMSLIBCommon once. --%>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        new PMSBL.Manager.SettingsManager().GetSettings();
    }
</script>
