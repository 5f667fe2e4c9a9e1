namespace PMSLIB.Enumerations
{
    /// <summary>Sender type sent to the e-mail procedures as @SenderType; Unknown sends nothing.</summary>
    public enum EmailType { Unknown = 0 }

    /// <summary>
    /// QuestionTypeID values. Two sets of names share the ids 1-8 of the one question type
    /// table: 1-5 carry the answer as text, 6-8 the answer choice id, 6 and 7 take the
    /// "in list" text exception for category 17.
    /// </summary>
    public enum QuestionType
    {
        RADIO = 1, COUNTRYLIST = 2, PMSDROPDOWN = 3, MONTHLIST = 4, YEARLIST = 5, MULTIPLEDROPDOWN = 6, CHECKBOX = 7, HIERARCHYGROUPCODE = 8,
        OEQuestion = 1, Numeric = 3, OE = 4, Rating = 5, Dropdown = 6, MultiSelect = 7, NetPromotorScale = 8
    }

    /// <summary>
    /// QuestionCategoryId values. Every name but InternalConditional stands where other code uses
    /// 17 ("Panelist Meta Data"): narrowing the operator lookup and the "in list" text exception.
    /// InternalConditional is compared by its name and by its number.
    /// </summary>
    public enum QuestionCategory { Panelist = 17, Prescreener = 17, MRA = 17, GeographyMapping = 17, LocationCity = 17, InternalConditional = 18 }

    /// <summary>Internal field ids; Age is field 3, whose answers are sent as text.</summary>
    public enum InternalField { Age = 3 }

    /// <summary>E-mail status sent as @StatusId; the code names no status.</summary>
    public enum EmailStatus { }
}
