using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Pairs an entity property with the database column (or parameter) it maps to.
    /// </summary>
    [Serializable]
    public class FieldMapping
    {
        public string EntityFieldName { get; set; }

        public string DatabaseFieldName { get; set; }
    }
}
