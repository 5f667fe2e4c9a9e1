using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Terms and conditions text (no members are used by the code yet).
    /// </summary>
    [Serializable]
    public class TermsandConditions : BaseEntity
    {
    }
}
