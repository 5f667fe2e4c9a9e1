/*
 * Links a named event and table name to an email template by its id.
 */
namespace PMSBL.Entity
{
    public class EmailTemplateEvent : BaseEntity
    {
        public string EventName { get; set; }
        public string TableName { get; set; }
        public int TemplateId { get; set; }
    }
}
