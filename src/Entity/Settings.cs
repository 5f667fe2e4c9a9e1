using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Application setting stored as a key/value pair.
    /// </summary>
    [Serializable]
    public class Settings : BaseEntity
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
