/*
 * Static helpers for the web layer: a session-expiry check on the current HTTP context, a fixed
 * routing flag, and two ways to turn an enum into bindable name and value pairs.
 */
using System;
using System.Collections.Generic;
using System.Web;
namespace PanelManagementSystem
{
    public static class Common
    {
        public static bool IsSessionExpired
        {
            get
            {
                // A missing session object counts as expired.
                if (HttpContext.Current.Session == null)
                {
                    return true;
                }
                else
                {
                    // A session holding no items also counts as expired, so a fresh empty session
                    // reads the same as a lost one.
                    if (HttpContext.Current.Session.Count > 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }
        public static bool IsRouting
        {
            get
            {
                // Fixed at true; no condition is checked.
                return true;
            }
        }
        public static List<KeyValuePair<string,string>> BindToEnum(Type enumType)
        {
            string[] arrStr = Enum.GetNames(enumType);
            Array arrEnum = Enum.GetValues(enumType);

            List<KeyValuePair<string, string>> kvpCollection = new List<KeyValuePair<string, string>>();
            // GetNames and GetValues are both ordered by the members' underlying values, so index
            // i pairs the name and value of the same member.
            for (int i = 0; i < arrStr.Length; i++)
            {
                kvpCollection.Add(new KeyValuePair<string, string>(arrStr[i].ToString(), arrEnum.GetValue(i).ToString()));
            }
            return kvpCollection;
        }
        public static IDictionary<int, string> GetAll<TEnum>() where TEnum : struct
        {
            var enumType = typeof(TEnum);

            // Non-enum structs are rejected with an ArgumentException before any entry is built.
            if (!enumType.IsEnum)
                throw new ArgumentException("Enumeration type is expected.");

            var dictionary = new Dictionary<int, string>();
            // Key 0 holds the placeholder, so an enum member whose value is 0 would make the later
            // Add throw on the duplicate key.
            dictionary.Add(0, "----Select----");
            foreach (int value in Enum.GetValues(enumType))
            {
                var name = Enum.GetName(enumType, value);
                // Names are lowercased, so BidFollowUpStatus yields 0 "----Select----", 1 "done",
                // 2 "notdone".
                dictionary.Add(value, name.ToString().ToLower());
            }
            return dictionary;
        }
    }
}
