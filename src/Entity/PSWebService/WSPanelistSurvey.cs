/*
 * Describes one survey offered to a panelist: its title, link, points and optional dates, in a
 * serializable form.
 */
using System;
namespace PMSBL.Entity.PSWebService
{
    [Serializable()]
    public class WSPanelistSurvey
    {
        private string _StartTime;
        /// <summary>
        /// Dates are nullable, so a survey without a start, end or creation date holds null rather
        /// than a default date.
        /// </summary>
        public DateTime? EndDate{ get; set; }
        public DateTime? StartTime { get; set; }
        /// <summary>
        /// Points defaults to zero and the title to empty, while the link stays null until
        /// assigned.
        /// </summary>
        private int _Points = 0;
        public int Points
        {
            get { return _Points; }
            set { _Points = value; }
        }
        private string _SurveyTitle = string.Empty;
        public string SurveyTitle
        {
            get { return _SurveyTitle; }
            set { _SurveyTitle = value; }
        }
        public DateTime? CreatedDate{ get; set; }
        private string _SurveyLink;
        public string SurveyLink
        {
            get { return _SurveyLink;}
            set { _SurveyLink = value; }
        }
        public int Id { get; set; }
    }
}
