/*
 * Holds the data for one email record and, separately, for one scheduled email. Emails keeps its
 * core fields in private backing fields with string defaults. EmailScheduleData uses
 * auto-properties, with nearly every id nullable.
 */
namespace PMSBL.Entity
{
    using System;

	/// <summary>
	/// Email record to contain all information about an emailed element
	/// </summary>
	[Serializable]
	public class Emails : BaseEntity
	{
		/// <summary>
		/// Subject, Sender and Content start as string.Empty, so they read as empty rather than
		/// null until assigned.
		/// </summary>
		private string _subject = string.Empty;
        private string _sender = string.Empty;
		private string _content = string.Empty;
		/// <summary>
		/// These ids are non-nullable ints, so an unset id reads as 0.
		/// </summary>
		private int _sampleId;
		private int _campaignId;
		private int _sendOutPEId;
		private bool _isScheduled;
        private int _sampleReminderID;
        private int _emailCommuniqueID;
        /// <summary>
        /// SendOutReminderID and IncentiveBatchID are nullable, unlike SampleReminderID, so "none"
        /// is null for these two but 0 for SampleReminderID.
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
        /// These auto-properties have no initializer, so Name, TextContent and Category read null
        /// until set, unlike Subject and Content.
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

    /// <summary>
    /// Not derived from BaseEntity. It holds an EmailSender object as well as separate SenderEmail
    /// and SenderID strings, and the class does not keep these in step.
    /// </summary>
    [Serializable]
    public class EmailScheduleData
    {
        /// <summary>
        /// SchedulerId and ID are the only non-nullable ids here; every other id can be null.
        /// </summary>
        public int SchedulerId { get; set; }
        public int ID { get; set; }
        public string Subject { get; set; }
        public EmailSender emailSender { get; set; }
        public string SenderEmail { get; set; }
        public string SenderID { get; set; }
        public string Content { get; set; }
        public int? SampleId { get; set; }
        public int? CampaignId { get; set; }
        public int? TemplateId { get; set; }
        public string Name { get; set; }
        public string TextContent { get; set; }
        public int? SendOutPEId { get; set; }

        public int? EmailCommuniqueID { get; set; }
        public int? EmailType { get; set; }
        public int? SampleReminderID { get; set; }
        public int? SendOutReminderID { get; set; }
        public int? ProjectId { get; set; }

    }
}
