/*
 * Records that a panelist is suspected by a client, with a remark and whether a warning mail was
 * sent. Each property forwards to its own private field.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class PanelistSuspectCS:BaseEntity
    {
        private int _panelistid;
        private bool _isWarningMailsent;
        private string _remark;
        private int _suspectedByclientid;
        /// <summary>
        /// The client's id and name are stored separately, and nothing here checks that they refer
        /// to the same client.
        /// </summary>
        private string _suspectedByclientName;

        
        public int PanelistId
        {
            get { return _panelistid; }
            set { _panelistid = value; }
        }
       
        /// <summary>
        /// IsWarningMailSent is a plain bool, so it reads false until set.
        /// </summary>
        public bool IsWarningMailSent
        {
            get { return _isWarningMailsent; }
            set { _isWarningMailsent = value; }
        }
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }
        public int SuspectedByClientid
        {
            get { return _suspectedByclientid; }
            set { _suspectedByclientid = value; }
        }
        public string SuspectedByClientName
        {
            get { return _suspectedByclientName; }
            set { _suspectedByclientName = value; }
        }

    }
}
