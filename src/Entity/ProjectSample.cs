/*
 * Holds one sample's settings for a project in a serializable BaseEntity subclass, plus a small
 * class pairing a key/value list with a panelist count. Every property is plain storage with no
 * validation or cross-field logic, so the values are only as consistent as the code that fills
 * them. Most string fields start as empty strings, but a few start as null, so readers must handle
 * both.
 */
using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    [Serializable]
    public class ProjectSample : BaseEntity
    {
        #region private member variable
        /// <summary>
        /// Counts are kept as independent ints; nothing here checks that NumberNeeded stays within
        /// SampleSize or that either one is non-negative.
        /// </summary>
        private int _sampleSize = 0;
        private int _numberNeeded = 0;
        private int _projectId = 0;
        /// <summary>
        /// A byte, so market ids range from 0 to 255; assigning an int id needs an explicit cast,
        /// which wraps silently in an unchecked context (300 becomes 44).
        /// </summary>
        private byte _marketId = 0;
        private string _name = string.Empty;
        private string _description = string.Empty;
        private string _createdByName = string.Empty;
        private short _SampleStatus = 0;
        private string _SampleName;
        /// <summary>
        /// _StatusName, _isExternal and _IncludedSamples have no initializer, so their properties
        /// return null until set, unlike the other string fields.
        /// </summary>
        private string _StatusName;
        private string _projectName = string.Empty;
        private string _marketName = string.Empty;
        private string _isExternal;
        private bool __isExternalSample = false;
        private bool _isExclusive = false;
        private int _CountOfIdsNotIsUsed = 0;
        private int _StatusID = 0;
        private bool _IsIdsProvidedByClient = false;
        private bool _IsLinkTypeDynamic = false;
        private bool _IsOldSampleInclude = false;
        private string _IncludedSamples;
        #endregion

        #region public property variable

        /// <summary>
        /// Nullable, so an unset value (null) can be told apart from zero or false.
        /// </summary>
        public int? PreScreenerId { get; set; }
        public bool? IsQuotaNested { get; set; }
        public int? CompletesPointsSample { get; set; }
        public string IncludedSamples
        {
            get { return _IncludedSamples; }
            set { _IncludedSamples = value; }
        }

        public bool IsOldSampleInclude
        {
            get { return _IsOldSampleInclude; }
            set { _IsOldSampleInclude = value; }
        }

        public bool IsIdsProvidedByClient
        {
            get { return _IsIdsProvidedByClient; }
            set { _IsIdsProvidedByClient = value; }
        }

        public bool IsLinkTypeDynamic
        {
            get { return _IsLinkTypeDynamic; }
            set { _IsLinkTypeDynamic = value; }
        }

        public bool IsExclusive
        {
            get { return _isExclusive; }
            set { _isExclusive = value; }
        }

        /// <summary>
        /// Independent of the string IsExternal property: setting one never updates the other.
        /// </summary>
        public bool IsExternalSample
        {
            get { return __isExternalSample; }
            set { __isExternalSample = value; }
        }

        public int CountOfIdsNotIsUsed
        {
            get { return _CountOfIdsNotIsUsed; }
            set { _CountOfIdsNotIsUsed = value; }
        }

        public int StatusID
        {
            get { return _StatusID; }
            set { _StatusID = value; }
        }
        /// <summary>
        /// Reads and writes _name, which starts empty, so an unset SampleName returns an empty
        /// string rather than null.
        /// </summary>
        public string SampleName
        {
            get { return _name; }
            set { _name = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public int SampleSize
        {
            get { return _sampleSize; }
            set { _sampleSize = value; }
        }
        public int NumberNeeded
        {
            get { return _numberNeeded; }
            set { _numberNeeded = value; }
        }
        public int ProjectId
        {
            get { return _projectId; }
            set { _projectId = value; }
        }
        public byte MarketId
        {
            get { return _marketId; }
            set { _marketId = value; }
        }
        public string CreatedByName
        {
            get { return _createdByName; }
            set { _createdByName = value; }
        }
        /// <summary>
        /// A short status code stored separately from the int StatusID and the StatusName text; no
        /// code here keeps the three in step.
        /// </summary>
        public short SampleStatus
        {
            get { return _SampleStatus; }
            set { _SampleStatus = value; }
        }
        public string StatusName
        {
            get { return _StatusName; }
            set { _StatusName = value; }
        }
        public string ProjectName
        {
            get { return _projectName; }
            set { _projectName = value; }
        }
        public string IsExternal
        {
            get { return _isExternal; }
            set { _isExternal = value; }
        }
        public string MarketName
        {
            get { return _marketName; }
            set { _marketName = value; }
        }
        #endregion
    }
    /// <summary>
    /// Pairs a list of string key/value entries with a panelist count that is set on its own rather
    /// than derived from the list.
    /// </summary>
    public class SampleListCount
    {
        /// <summary>
        /// Not initialized, so it is null until assigned, and callers must create the list before
        /// adding entries.
        /// </summary>
        public List<KeyValuePair<string, string>> projectsampleList { get; set; }
        public int PanelistCount { get; set; }
    }
}
