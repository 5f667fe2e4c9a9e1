/*
 * Holds one cost line: market, word, complete, open-end and banner counts, each beside its
 * per-unit cost, plus tool, complexity and cost-type ids and a total. Every property is a plain
 * getter and setter, so no cost is calculated here.
 */
namespace PMSBL.Entity
{
    public class OtherCosts:PMSBL.Entity.BaseEntity
    {
        /// <summary>
        /// The ids and counts are non-nullable ints, so unset values read as 0.
        /// </summary>
        private int _CostID;
        private int _NumberOfMarkets;
        private int _NumberOfWords;
        /// <summary>
        /// Money values are decimals, avoiding the rounding of binary floating point.
        /// </summary>
        private decimal _CostPermarket;


        private int _ToolID;
        private int _ComplexityID;
        private int _CostTypeID;


        private string _costTypeName;
        private string _TranslationText;
        /// <summary>
        /// Counts and per-unit costs sit side by side but are never multiplied here. For example,
        /// NoOfCompletes 100 and PerCompleteCost 2.5 leave TotalCost at 0 until a caller sets it to
        /// 250.
        /// </summary>
        private int _NoOfCompletes;
        private decimal _PerCompleteCost;
        private int _NoOfOpenends;
        private decimal _CostPerCodeOrOpenEnd;
        /// <summary>
        /// _TotalCost backs both TotalCosts and TotalCost.
        /// </summary>
        private decimal _TotalCost;
        /// <summary>
        /// FieldTime is held as free text, not as a number or a time value.
        /// </summary>
        private string _FieldTime;
        private int _NoOfBanners;
        private decimal _CostPerBanner;

        public int CostID
        {
            get { return _CostID; }
            set { _CostID = value; }
        }

        public int NumberOfMarkets
        {
            get { return _NumberOfMarkets; }
            set { _NumberOfMarkets = value; }
        }

        public int NumberOfWords
        {
            get { return _NumberOfWords; }
            set { _NumberOfWords = value; }
        }

        public decimal CostPermarket
        {
            get { return _CostPermarket; }
            set { _CostPermarket = value; }
        }
        /// <summary>
        /// TotalCosts reads and writes the same field as TotalCost below, so setting either one
        /// changes what both return.
        /// </summary>
        public decimal TotalCosts
        {
            get { return _TotalCost; }
            set { _TotalCost = value; }
        }
        

        public int ToolID
        {
            get { return _ToolID; }
            set { _ToolID = value; }
        }
        public int ComplexityID
        {
            get { return _ComplexityID; }
            set { _ComplexityID = value; }
        }
        public int CostTypeID
        {
            get { return _CostTypeID; }
            set { _CostTypeID = value; }
        }
        public string CostTypeName
        {
            get { return _costTypeName; }
            set { _costTypeName = value; }
        }

        public string TranslationText
        {
            get { return _TranslationText; }
            set { _TranslationText = value; }
        }
        public int NoOfCompletes
        {
            get { return _NoOfCompletes; }
            set { _NoOfCompletes = value; }
        }
        public decimal PerCompleteCost
        {
            get { return _PerCompleteCost; }
            set { _PerCompleteCost = value; }
        }
        public int NoOfOpenends
        {
            get { return _NoOfOpenends; }
            set { _NoOfOpenends = value; }
        }
        public decimal CostPerCodeOrOpenEnd
        {
            get { return _CostPerCodeOrOpenEnd; }
            set { _CostPerCodeOrOpenEnd = value; }
        }
        public decimal TotalCost
        {
            get { return _TotalCost; }
            set { _TotalCost = value; }
        }
        public string FieldTime
        {
            get { return _FieldTime; }
            set { _FieldTime = value; }
        }
        public int NoOfBanners
        {
            get { return _NoOfBanners; }
            set { _NoOfBanners = value; }
        }
        public decimal CostPerBanner
        {
            get { return _CostPerBanner; }
            set { _CostPerBanner = value; }
        }

      
    }
}
