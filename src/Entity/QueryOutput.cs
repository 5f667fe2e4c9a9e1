/*
 * Holds one criterion's question, operator and answer with the panelist ids that meet it; the id
 * lists are null until assigned.
 */
using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// One selection criterion with the panelists that meet it, as the criteria managers build it.
    /// </summary>
    [Serializable]
    public class QueryOutput
    {
        public int QuestionId { get; set; }
        public string QuestionText { get; set; }
        public string OperatorText { get; set; }
        public int AnswerId { get; set; }
        public string AnswerText { get; set; }
        public string Questioncategory { get; set; }
        public string QuestioncategoryText { get; set; }
        /// <summary>
        /// Nullable, so a missing question type stays null rather than 0.
        /// </summary>
        public int? QuestionTypeID { get; set; }
        public List<int> PanelistIds { get; set; }
        public int TotalPanelistBaseCount { get; set; }
        public List<int> PanelistQuotaIds { get; set; }
        public List<int> AllPanelistQuotaIds { get; set; }
        /// <summary>
        /// An int and a decimal percentage sit side by side; neither is computed from the other
        /// here.
        /// </summary>
        public int QuotaPersent { get; set; }
        public decimal QuotaPercentage { get; set; }
    }
}
