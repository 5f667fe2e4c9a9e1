/*
 * Holds a column name and value, with an optional table type.
 */
using System;

namespace PMSBL.Entity
{
    public class Integration_FieldConstants : BaseEntity
    {
        public string ColumnName { get; set; }
        public string Value { get; set; }
        public Nullable<int> TableType { get; set; }
    }
}
