/*
 * Holds one status look-up row's name as a serializable record.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Status.
    /// </summary>
    [Serializable]
    public class Status : BaseEntity
    {
        public string StatusName { get; set; }
    }
}
