/*
 * Carries a sender's name and address together with mail server settings: host, port, SSL flag,
 * credentials and the default-credentials switch.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class EmailSender : PMSBL.Entity.BaseEntity 
    {
        public int ID { get; set; }

        public string UserName { get; set; }

        public string SenderName { get; set; }

        public string SenderEmail { get; set; }

        public string Password { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }


        public bool EnableSSL { get; set; }

        public bool UseDefaultCredentials { get; set; }
    }
}
