// Uses PMSBL as a page of the web application would: an administrator saves a setting, then the page
// lists the settings and reads one value the way the mail code does. Run it after ./start.
using System;
using PMSBL.Entity;
using PMSBL.Manager;

class Program
{
    static void Main()
    {
        SettingsManager settings = new SettingsManager();
        string key = "ExampleRun" + DateTime.Now.ToString("yyyyMMddHHmmss");
        Console.WriteLine("Saved {0}: {1}", key, settings.SettingsAdd(new Settings { Key = key, Value = "saved at " + DateTime.Now, IsActive = true }));

        foreach (Settings setting in settings.SettingsAllGet())
        {
            Console.WriteLine("{0,4}  {1,-30} {2}", setting.ID, setting.Key, setting.Value);
        }
        Console.WriteLine("GetSettingValue({0}) = {1}", key, Common.GetSettingValue(key));
    }
}
