/*
 * Records an input zip file, its extract path, and two independent proceed and discard flags.
 */
namespace PMSBL.Entity
{
    public class Integration_InputInfo : BaseEntity
    {
        public string InputZipFileName { get; set; }
        public string ExtractFilePath { get; set; }
        public bool IsProceed { get; set; }
        public bool IsDiscarded { get; set; }
    }
}
