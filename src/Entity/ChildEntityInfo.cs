using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Describes a child relation of an entity for BaseParentChildEntity: the parent property and
    /// key column, the child key, the child table and how the child is read and saved.
    /// </summary>
    [Serializable]
    public class ChildEntityInfo
    {
        public FieldMapping ParentProperty { get; set; }

        public FieldMapping ChildProperty { get; set; }

        public string TableName { get; set; }

        public bool IsManytoManyRelation { get; set; }

        public FieldMapping ManytoManyChildProperty { get; set; }

        public bool IsExtendedOnetoOneRelation { get; set; }

        public FieldMapping ExtendedOnetoOneChildProperty { get; set; }

        public bool EnableSmartDBCalling { get; set; }

        public string SmartDBCallingPrefix { get; set; }

        public bool EnableSmartDBCallingForSave { get; set; }
    }
}
