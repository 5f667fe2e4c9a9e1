/*
 * Holds one key/value setting, scoped by an optional client id. Each property forwards to its own
 * private field.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class Integration_Configuration
    {
        private string _keyName;
        private string _keyValue;
        /// <summary>
        /// ClientID is nullable, so a setting can carry no client id at all.
        /// </summary>
        private Nullable<int> _clientID;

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

        public Nullable<int> ClientID
        {
            get { return _clientID; }
            set { _clientID = value; }
        }
    }
}
