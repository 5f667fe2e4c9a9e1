using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Item of the panel-site rewards catalogue.
    /// </summary>
    [Serializable]
    public class PSCatalog : BaseEntity
    {
        public string ItemName { get; set; }
    }
}
