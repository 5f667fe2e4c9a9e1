using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Tool used for other costs.
    /// </summary>
    [Serializable]
    public class Tool : BaseEntity
    {
        public string ToolName { get; set; }
    }
}
