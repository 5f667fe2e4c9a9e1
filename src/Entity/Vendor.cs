/*
 * Holds a sample vendor's name and key as a serializable record.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Sample vendor.
    /// </summary>
    [Serializable]
    public class Vendor : BaseEntity
    {
        public string VendorName { get; set; }
        public string VendorKey { get; set; }
    }
}
