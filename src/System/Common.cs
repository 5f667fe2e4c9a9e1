/*
 * Looks up a setting by key, first in the application's appSettings and then through
 * SettingsManager when the key is absent there.
 */
using System.Collections.Generic;
using System.Web;
using System.Net.Mail;
using System.Web.UI;
using PMSBL.Entity;
using PMSBL.Manager;
using PanelManagementSystem;
using PMSBL.Helper;
using System.Configuration;
using System.Web.UI.WebControls;
using System.IO.Ports;
using System.Transactions;
using System.Data.OleDb;
using System.Xml.Serialization;

namespace System
{
    public static class Common
    {
        public static string GetSettingValue(string Key)
        {
            string Value = System.Configuration.ConfigurationManager.AppSettings[Key];
            // Only a null result falls through to SettingsManager, so a key set to an empty string
            // in config is returned as is.
            if (Value == null)
            {
                PMSBL.Entity.Settings Settings = new PMSBL.Entity.Settings();
                PMSBL.Manager.SettingsManager SettingsManager = new PMSBL.Manager.SettingsManager();
                List<PMSBL.Entity.Settings> lstSettings = new List<PMSBL.Entity.Settings>();
                Settings.Key = Key;
                lstSettings = SettingsManager.SettingsMultipleValueGet(Settings);
                if (lstSettings != null)
                {
                    // When several entries come back, only the first one's Value is used.
                    return lstSettings[0].Value.ToString();
                }
                else
                {
                    // A null list yields an empty string, so callers never receive null from this
                    // path.
                    return string.Empty;
                }
            }
            else
            {
                return Value;
            }

        }
    }
}
