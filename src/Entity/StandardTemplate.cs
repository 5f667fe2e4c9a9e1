using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Standard costing row of a bid for one market and audience (a row of the standard template table type).
    /// </summary>
    [Serializable]
    public class StandardTemplate : BaseEntity
    {
        public int BIDid { get; set; }
        public int MarketID { get; set; }
        public int AudienceId { get; set; }
        public string AudienceSegment { get; set; }
        public string IR { get; set; }
        public string CompletesRequired { get; set; }
        public string Feasibility { get; set; }
        public string LOIinminutes { get; set; }
        public string CPI { get; set; }
        public string RC { get; set; }
        public string IC { get; set; }
        public string PMfee { get; set; }
        public bool IsOtherPhysician { get; set; }
        public string TotalCosts { get; set; }
        public string FieldTime { get; set; }
        public string TableName { get; set; }
        public int TableID { get; set; }
        public bool IsIncluded { get; set; }
    }
}
