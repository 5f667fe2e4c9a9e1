using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A text and value pair, e.g. one answer of an internal field.
    /// </summary>
    [Serializable]
    public class TextValueItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }
}
