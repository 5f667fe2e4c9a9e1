/*
 * Records one email log row: a panelist, a template and its type, and a creation time that may be
 * null.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class Emailslog
    {
        public int Id
        {
            get;
            set;
        }

        public int Panelistid
        {
            get;
            set;
        }

        public int Templateid
        {
            get;
            set;
        }

        public int Templatetype
        {
            get;
            set;
        }

        public DateTime? Createddate
        {
            get;
            set;
        }
    }
}
