using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// One step of the campaign wizard, with its images and panel control.
    /// </summary>
    [Serializable]
    public class Step : BaseEntity
    {
        public string Name { get; set; }
        public string SelectedUrl { get; set; }
        public string UnSelectedUrl { get; set; }
        public bool CompletionStatus { get; set; }
        public string ControlName { get; set; }
    }
}
