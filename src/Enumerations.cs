namespace PMSBL
{
    /// <summary>
    /// Look-up values of the business layer. QuestionType and QuestionCategory are compared with
    /// the database's QuestionTypeID and QuestionCategoryId, RoleType with role ids.
    /// </summary>
    public class Enumerations
    {
        // Types 1-5 carry their answer as text (3 is cast to int and 4 converted to a date by
        // GetQuestionType), 6-8 by answer choice id; 6 and 7 take the "in list" text exception.
        public enum QuestionType { TextBox = 1, Decimal = 2, Integer = 3, Date = 4, DropDown = 5, DropDownList = 6, CheckBoxList = 7, RadioButtonList = 8 }
        // 17 is "Panelist Meta Data", as the code's own comments name it.
        public enum QuestionCategory { Panelists = 17 }
        public enum RoleType { SuperAdmin = 1 }
        public enum ExcludeFieldType { ExcludeGet = 1, ExcludeGetForAM = 2, ExcludeSaveForAM = 3 }
    }
}
