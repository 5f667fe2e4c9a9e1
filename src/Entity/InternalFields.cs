/*
 * Describes an internal field by its field name, display name, owning table and question type id.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class InternalFields : PMSBL.Entity.BaseEntity
    {
        /// <summary>
        /// The string fields default to string.Empty, so FieldName, DisplayName and TableName read
        /// empty rather than null until assigned.
        /// </summary>
        private string _fieldName = string.Empty;
        private string _displayName = string.Empty;
        private string _tableName = string.Empty;
        private string _dataType = string.Empty;

        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }
        public int QuestionTypeId { get; set; }
    }
}
