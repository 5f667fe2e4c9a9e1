using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Base of every entity that BaseParentChildEntity reads and saves: the row key, the active
    /// flag that Delete clears, and who created and last changed the row, and when.
    /// </summary>
    [Serializable]
    public class BaseEntity
    {
        public int ID { get; set; }

        public bool IsActive { get; set; }

        public int CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public int ModifiedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }
    }
}
