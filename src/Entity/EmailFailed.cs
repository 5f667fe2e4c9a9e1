using System;
using System.Linq;

namespace PMSBL.Entity
{
    /// <summary>
    /// Record of an email that failed to send. It is serializable, so it can be stored or passed
    /// across boundaries as a whole.
    /// </summary>
    [Serializable]
    public class EmailFailed
    {
        /// <summary>
        /// This ID is unique and gets set when an Email is found in EmailFailed record-set. 
        /// </summary>
        public int ID
        {
            get;
            set;
        }

        /// <summary>
        /// This ReferenceID points out ID of Email from Email queue. 
        /// </summary>
        public int ReferenceID
        {
            get;
            set;
        }

        public string MailSubject
        {
            get;
            set;
        }

        public string Content
        {
            get;
            set;
        }

        public string TextContent
        {
            get;
            set;
        }

        public string ToMail
        {
            get;
            set;
        }

        public string Sender
        {
            get;
            set;
        }

        public byte EmailTypeId
        {
            get;
            set;
        }

        /// <summary>
        /// Null means no send-occurrence count has been recorded. This is not the same as zero.
        /// </summary>
        public short? SendOccurrence
        {
            get;
            set;
        }

        public byte? StatusId
        {
            get;
            set;
        }

        /// <summary>
        /// This property name starts with a lower-case letter. Anything that binds by name must use
        /// that exact spelling.
        /// </summary>
        public EmailSender emailSender
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Lightweight status update for a failed email, holding only the ID and the new status. Unlike
    /// EmailFailed, its StatusId cannot be null.
    /// </summary>
    [Serializable]
    public class EmailFailedStatus
    {
        /// <summary>
        /// This ID is unique and gets set when an Email is found in EmailFailed record-set. 
        /// </summary>
        public int ID
        {
            get;
            set;
        }

        public byte StatusId
        {
            get;
            set;
        }
    }
}
