/*
 * Maps a column name to a question id.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class PanelistMapping : BaseEntity
    {
        public string ColumnName { get; set; }
        public int QuestionId { get; set; }
    }
}
