using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Language.
    /// </summary>
    [Serializable]
    public class Language : BaseEntity
    {
    }
}
