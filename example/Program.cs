// Uses PMSBL as the pages of the web application would: the market page lists the markets with the
// languages of each, and the settings page saves a setting and lists the settings, then reads one
// value the way the mail code does. Run it after ./start.
using System;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;

class Program
{
    static void Main()
    {
        MarketLanguageManager languages = new MarketLanguageManager();
        foreach (Market market in new MarketManager().MarketGet(true))
        {
            var marketLanguages = languages.GetLanguages(market.ID).Value ?? new System.Collections.Generic.List<Language>();
            Console.WriteLine("Market {0,3}  {1,-20} {2}", market.ID, market.MarketName, string.Join(", ", marketLanguages.Select(l => l.LanguageName)));
        }

        SettingsManager settings = new SettingsManager();
        string key = "ExampleRun" + DateTime.Now.ToString("yyyyMMddHHmmss");
        Console.WriteLine("Saved {0}: {1}", key, settings.SettingsAdd(new Settings { Key = key, Value = "saved at " + DateTime.Now, IsActive = true }));
        foreach (Settings setting in settings.SettingsAllGet())
        {
            Console.WriteLine("Setting {0,3}  {1,-30} {2}", setting.ID, setting.Key, setting.Value);
        }
        Console.WriteLine("GetSettingValue({0}) = {1}", key, Common.GetSettingValue(key));
    }
}
