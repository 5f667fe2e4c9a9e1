/*
 * Describes a placeholder by its name, value, description and type, tied to an event id.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class PlaceHolder : PMSBL.Entity.BaseEntity
    {
        public string HolderName { get; set; }

        public string HolderValue { get; set; }

        public string Description { get; set; }

        public string HolderType { get; set; }

        public int EventId { get; set; }
    }
}
