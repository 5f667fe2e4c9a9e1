/*
 * Holds the schedule settings stored against one email row. These cover batch size, delay between
 * sends, per-day send flags, a time window, reminder data and the owning project. Every property
 * forwards to its own backing field, or is an auto-property, with no checks. Most settings are
 * nullable, so a caller can tell a value that was never set apart from false or zero.
 */
namespace PMSBL.Entity
{
    using System;

    /// <summary>
    /// Represents Email Schedule Setting at time of Sampling,
    /// <para><c>EmailRowId</c></para> is id of email row record with referece to <c>Emails</c> table.
    /// <para><c>FrequencyInMinutes</c>is time delay in minutes between two emails. </para>
    /// <para><c>SendOnMonday</c> true or false value to limit email sending on this day. Same Pattern goes for the Following.</para>
    /// </summary>
    [Serializable]
    public class EmailSchedule_SYMELOR : BaseEntity
    {

        /// <summary>
        /// EmailRowId is a plain int, so an unset value reads as 0 rather than null, unlike most of
        /// the settings below.
        /// </summary>
        private int _emailRowId;
        /// <summary>
        /// Stored as a short, so the largest batch size it can hold is 32767.
        /// </summary>
        private short? _emailPerBatch;
        /// <summary>
        /// A decimal, so a fractional delay such as 1.5 minutes can be stored; nothing here rejects
        /// zero or negative values.
        /// </summary>
        private decimal? _frequencyInMinutes;
        /// <summary>
        /// Each day flag is a bool?, giving three states. The class does not map null to true or
        /// false, so every reader must decide how null is treated.
        /// </summary>
        private bool? _sendOnMonday;
        private bool? _sendOnTuesday;
        private bool? _sendOnWednesday;
        private bool? _sendOnThursday;
        private bool? _sendOnFriday;
        private bool? _sendOnSaturday;
        private bool? _sendOnSunday;
        /// <summary>
        /// Defaults to string.Empty, so TimeFrame returns an empty string rather than null until
        /// assigned; the setter still accepts null.
        /// </summary>
        private string _timeFrame = string.Empty;
        /// <summary>
        /// FromTime and ToTime are stored independently; nothing checks that FromTime comes before
        /// ToTime.
        /// </summary>
        private DateTime? _fromTime;
        private DateTime? _toTime;

        private DateTime? _batchStartTime;
        private DateTime? _reminderDate;
        private int? _reminderCount;
        /// <summary>
        /// An auto-property with no initializer, so it reads false until set.
        /// </summary>
        public bool IsEmailScheduled { get; set; }

        /// <summary>
        /// SamplePageType and CombinedFinalExpression also default to string.Empty instead of null.
        /// </summary>
        private string _SamplePageType = string.Empty;
        public string SamplePageType
        {
            get { return _SamplePageType; }
            set { _SamplePageType = value; }
        }
        private string _CombinedFinalExpression = string.Empty;
        public string CombinedFinalExpression
        {
            get { return _CombinedFinalExpression; }
            set { _CombinedFinalExpression = value; }
        }
        public int EmailRowId
        {
            get { return _emailRowId; }
            set { _emailRowId = value; }
        }

        public short? EmailPerBatch
        {
            get { return _emailPerBatch; }
            set { _emailPerBatch = value; }
        }

        public decimal? FrequencyInMinutes
        {
            get { return _frequencyInMinutes; }
            set { _frequencyInMinutes = value; }
        }

        public bool? SendOnMonday
        {
            get { return _sendOnMonday; }
            set { _sendOnMonday = value; }
        }

        public bool? SendOnTuesday
        {
            get { return _sendOnTuesday; }
            set { _sendOnTuesday = value; }
        }

        public bool? SendOnWednesday
        {
            get { return _sendOnWednesday; }
            set { _sendOnWednesday = value; }
        }

        public bool? SendOnThursday
        {
            get { return _sendOnThursday; }
            set { _sendOnThursday = value; }
        }

        public bool? SendOnFriday
        {
            get { return _sendOnFriday; }
            set { _sendOnFriday = value; }
        }

        public bool? SendOnSaturday
        {
            get { return _sendOnSaturday; }
            set { _sendOnSaturday = value; }
        }

        public bool? SendOnSunday
        {
            get { return _sendOnSunday; }
            set { _sendOnSunday = value; }
        }

        public string TimeFrame
        {
            get { return _timeFrame; }
            set { _timeFrame = value; }
        }

        public DateTime? FromTime
        {
            get { return _fromTime; }
            set { _fromTime = value; }
        }

        public DateTime? ToTime
        {
            get { return _toTime; }
            set { _toTime = value; }
        }

        public DateTime? BatchStartTime
        {
            get { return _batchStartTime; }
            set { _batchStartTime = value; }
        }

        public DateTime? ReminderDate
        {
            get { return _reminderDate; }
            set { _reminderDate = value; }
        }

        public int? ReminderCount
        {
            get { return _reminderCount; }
            set { _reminderCount = value; }
        }

        public int ProjectID { get; set; }
    }
}
