/*
 * Holds one key/value setting, scoped by an optional market id. It has the same shape as
 * Integration_Configuration, with MarketID in place of ClientID.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class Integration_MarketConfiguration
    {
        private string _keyName;
        private string _keyValue;
        /// <summary>
        /// MarketID is nullable, so a setting can carry no market id.
        /// </summary>
        private Nullable<int> _marketID;

        public string KeyName 
        { 
            get { return _keyName; } 
            set { _keyName = value; } 
        }

        public string KeyValue
        { 
            get { return _keyValue; }
            set { _keyValue = value; }
        }

        public Nullable<int> MarketID
        {
            get { return _marketID; }
            set { _marketID = value; }
        }
    }
}
