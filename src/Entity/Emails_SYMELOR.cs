/*
 * Holds the same members as the Emails class in this namespace, with the same types and defaults,
 * each forwarding to its own private field or auto-property.
 */
namespace PMSBL.Entity
{
    using System;

	/// <summary>
	/// Email record to contain all information about an emailed element
	/// </summary>
	[Serializable]
	public class Emails_SYMELOR : BaseEntity
	{	
		/// <summary>
		/// The three strings start as string.Empty, so they read empty rather than null until
		/// assigned.
		/// </summary>
		private string _subject = string.Empty;
        private string _sender = string.Empty;
		private string _content = string.Empty;
		private int _sampleId;
		private int _campaignId;
		private int _sendOutPEId;
		private bool _isScheduled;
        private int _sampleReminderID;
        private int _emailCommuniqueID;
        /// <summary>
        /// These two ids are nullable, while SampleReminderID and EmailCommuniqueID are plain ints
        /// that read 0 when unset.
        /// </summary>
        private int? _sendOutReminderID;
        private int? _incentiveBatchID;

        public int? SendOutReminderID
        {
            get { return _sendOutReminderID; }
            set { _sendOutReminderID = value; }
        }

        public int SampleReminderID
        {
            get { return _sampleReminderID; }
            set { _sampleReminderID = value; }
        }

		public string Subject
		{
			get { return _subject; }
			set { _subject = value; }
		}

        public string Sender
		{
			get { return _sender; }
			set { _sender = value; }
		}

		public string Content
		{
			get { return _content; }
			set { _content = value; }
		}

		public int SampleId
		{
			get { return _sampleId; }
			set { _sampleId = value; }
		}

		public int CampaignId
		{
			get { return _campaignId; }
			set { _campaignId = value; }
		}

		public int SendOutPEId
		{
			get { return _sendOutPEId; }
			set { _sendOutPEId = value; }
		}

		public bool IsScheduled
		{
			get { return _isScheduled; }
			set { _isScheduled = value; }
		}

        /// <summary>
        /// These have no initializer, so the string ones read null until set.
        /// </summary>
        public int TemplateId { get; set; }
        public string Name { get; set; }
        public string TextContent { get; set; }
        public string Category { get; set; }
        public int ProjectID { get; set; }

        public int EmailCommuniqueID
        {
            get { return _emailCommuniqueID; }
            set { _emailCommuniqueID = value; }
        }

        public int? IncentiveBatchID
        {
            get { return _incentiveBatchID; }
            set { _incentiveBatchID = value; }
        }
    }
}
