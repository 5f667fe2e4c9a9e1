/*
 * Defines plain BaseEntity records for selecting a sample's panelists: a criteria header with its
 * combined expression, row and column question/answer-choice pairs, individual expression elements
 * with operator and display text, and nested quota distribution rows. The classes share no
 * behaviour and hold no references to one another. Their id fields are plain numbers or strings
 * with no checks.
 */
namespace PMSBL.Entity
{
    public class SelectionCriteria : BaseEntity
    {
        #region private member variable
        private int _sampleId = 0;
        private int _sendOutPEId = 0;
        /// <summary>
        /// Starts empty rather than null, so an unset expression reads as an empty string.
        /// </summary>
        private string _combinedFinalExpression = string.Empty;
        #endregion

        #region public property variable
        public int SampleId
        {
            get { return _sampleId; }
            set { _sampleId = value; }
        }
        public int SendOutPEId
        {
            get { return _sendOutPEId; }
            set { _sendOutPEId = value; }
        }
        public string CombinedFinalExpression
        {
            get { return _combinedFinalExpression; }
            set { _combinedFinalExpression = value; }
        }
        public int ProjectID { get; set; }
        #endregion
    }

    public class SelectionCriteriaDetail : BaseEntity
    {
        #region private member variable
        /// <summary>
        /// Question ids are short here (up to 32767), while answer-choice ids are int; copying ids
        /// from wider int fields elsewhere needs a cast.
        /// </summary>
        private short _rowQuestionId = 0;
        private int _rowAnswerChoiceId = 0;
        private short _columnQuestionId = 0;
        private int _columnAnswerChoiceId = 0;
        private int _selectionCriteriaId = 0;
        #endregion

        #region public property variable
        public short RowQuestionId
        {
            get { return _rowQuestionId; }
            set { _rowQuestionId = value; }
        }
        public int RowAnswerChoiceId
        {
            get { return _rowAnswerChoiceId; }
            set { _rowAnswerChoiceId = value; }
        }
        public short ColumnQuestionId
        {
            get { return _columnQuestionId; }
            set { _columnQuestionId = value; }
        }
        public int ColumnAnswerChoiceId
        {
            get { return _columnAnswerChoiceId; }
            set { _columnAnswerChoiceId = value; }
        }
        public int SelectionCriteriaId
        {
            get { return _selectionCriteriaId; }
            set { _selectionCriteriaId = value; }
        }
        #endregion
    }

    public class SelectionCriteriaExpressionElement : BaseEntity
    {
        #region private member variable
        private int _selectionCriteriaId = 0;
        private string _selectedCriteriaExpression = string.Empty;
        #endregion

        #region public property variable
        public int SelectionCriteriaId
        {
            get { return _selectionCriteriaId; }
            set { _selectionCriteriaId = value; }
        }
        public string SelectedCriteriaExpression
        {
            get { return _selectedCriteriaExpression; }
            set { _selectedCriteriaExpression = value; }
        }
        public int Category { get; set; }
        /// <summary>
        /// QuestionId is an int in this class but a short in SelectionCriteriaDetail, so a value
        /// such as 40000 would wrap to -25536 under an unchecked cast into the detail class.
        /// </summary>
        public int QuestionId { get; set; }
        public int AnswerChoiceId { get; set; }
        public string OperatorText { get; set; }
        public string QuestionText { get; set; }
        public string AnswerText { get; set; }
        #endregion
    }

    public class SelectionCriteriaNestedQuotaDistribution : BaseEntity
    {
        public int SampleID { get; set; }
        /// <summary>
        /// QuestionID and AnswerChoiceID are strings here, unlike the numeric ids in the other
        /// classes, so they must be parsed before they can be compared with those ids.
        /// </summary>
        public string QuestionID { get; set; }
        public string Criteria { get; set; }
        public string AnswerChoiceID { get; set; }
        public string Options { get; set; }
        /// <summary>
        /// Nullable, so a missing quota stays null instead of reading as 0; QlevelCount and
        /// IsOpenEnded work the same way.
        /// </summary>
        public decimal? Quota { get; set; }
        public string AnswerChoiceText { get; set; }
        public int? QlevelCount { get; set; }
        public bool? IsOpenEnded { get; set; }
    }
}
