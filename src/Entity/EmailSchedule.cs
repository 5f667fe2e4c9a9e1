/*
 * Schedule settings for one email row as plain properties; most are nullable, so null marks a
 * setting never given, as distinct from 0 or false.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Send schedule of an email row; same fields as EmailSchedule_SYMELOR.
    /// </summary>
    [Serializable]
    public class EmailSchedule : BaseEntity
    {
        public int EmailRowId { get; set; }
        public short? EmailPerBatch { get; set; }
        public decimal? FrequencyInMinutes { get; set; }
        /// <summary>
        /// One nullable flag per weekday; a null day is neither on nor off as far as this class is
        /// concerned.
        /// </summary>
        public bool? SendOnMonday { get; set; }
        public bool? SendOnTuesday { get; set; }
        public bool? SendOnWednesday { get; set; }
        public bool? SendOnThursday { get; set; }
        public bool? SendOnFriday { get; set; }
        public bool? SendOnSaturday { get; set; }
        public bool? SendOnSunday { get; set; }
        public string TimeFrame { get; set; }
        public DateTime? FromTime { get; set; }
        public DateTime? ToTime { get; set; }
        public DateTime? BatchStartTime { get; set; }
        /// <summary>
        /// Not nullable, unlike the day flags, so it reads false until set.
        /// </summary>
        public bool IsEmailScheduled { get; set; }
        public DateTime? ReminderDate { get; set; }
        public int? ReminderCount { get; set; }
        public string SamplePageType { get; set; }
        public string CombinedFinalExpression { get; set; }
        public int ProjectID { get; set; }
    }
}
