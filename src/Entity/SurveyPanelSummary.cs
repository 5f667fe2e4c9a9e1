using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Row of the survey panel summary report (no members are used by the code yet).
    /// </summary>
    [Serializable]
    public class SurveyPanelSummary : BaseEntity
    {
    }
}
