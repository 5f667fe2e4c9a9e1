/*
 * Carries a single survey topic string on a serializable BaseEntity subclass; the topic is null
 * until set.
 */
using System;

namespace PMSBL.Entity
{
    #region class ProjectSurveyTopic
    [Serializable]
    public class ProjectSurveyTopic : BaseEntity
    {
        #region Constructor
        public ProjectSurveyTopic()
        { }
        #endregion

        #region Public Member Variables
        public string SurveyTopic { get; set; }
        #endregion
    }
    #endregion
}
