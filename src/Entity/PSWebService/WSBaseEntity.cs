using System;

namespace PMSBL.Entity.PSWebService
{
    /// <summary>
    /// Base of the web-service answers: whether the call succeeded and the message to show.
    /// </summary>
    [Serializable()]
    public class WSBaseEntity
    {
        public bool Status { get; set; }
        public string Message { get; set; }
    }
}
