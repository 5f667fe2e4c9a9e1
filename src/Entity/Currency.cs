/*
 * Serializable data holder whose only own member is the name.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Currency.
    /// </summary>
    [Serializable]
    public class Currency : BaseEntity
    {
        public string CurrencyName { get; set; }
    }
}
