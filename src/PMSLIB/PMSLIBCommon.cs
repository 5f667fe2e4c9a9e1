namespace System
{
    /// <summary>
    /// Settings shared across the application, loaded by SettingsManager.GetSettings and read by
    /// the mail code.
    /// </summary>
    public static class PMSLIBCommon
    {
        public static string AdminEmail = string.Empty;
        public static string EnableAutherization = string.Empty;
        public static string ShowErrorPage = string.Empty;
        public static string InterlAppMailSetting = string.Empty;
        public static string PanelStationMailSetting = string.Empty;
        public static string TestMailSetting = string.Empty;
        public static bool UseTestMailSetting;
        public static bool Localization;
        public static bool EnableMarketListCaching;
        public static bool EnableQuestionListCaching;

        /// <summary>
        /// Throws on purpose, so callers can check that their exception logging works.
        /// </summary>
        public static void ExceptionTestng()
        {
            throw new InvalidOperationException("Exception logging test");
        }
    }
}
