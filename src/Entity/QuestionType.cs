using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A question type look-up row. The constants are the QuestionTypeID values that the criteria
    /// code switches on (same ids as PMSBL.Enumerations.QuestionType: 1-5 text answers, 6-8 choice ids).
    /// </summary>
    [Serializable]
    public class QuestionType : BaseEntity
    {
        public const int NumericGrid = 1, Float = 2, Numeric = 3, Date = 4, ChinaCity = 4, Text = 5;
        public const int TwoTierPreCoded = 6, MultiSelectTwoTierPreCoded = 7, NewCityState = 8;
        public const int MultiChoiceMultiSelect = 1, MultiChoiceSingleSelect = 2, OpenEnd = 4, Number = 5;
        public const int City = 6, State = 7, Country = 8;
    }
}
