using System;
using System.Collections.Generic;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This class represents a Cabinet object that has been created.
    /// </summary>
    public sealed class Cabinet : BusinessObject
    {
        #region Private instance variables

        /// <summary>
        /// Each backing field is written only through UpdateField, so the property name passed with
        /// it must match the public property name that the validation indexer switches on.
        /// </summary>
        private Guid _cabinetId;
        private string _cabinetName;
        private bool? _canSearch;
        private bool? _canAddDocuments;
        private string _rootPath;
        private long _maximumSize;
        private string _conditionValueA;
        private int? _conditionOperator;
        private string _conditionValueB;
        private string _subPathPattern;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Cabinet"/> class.
        /// </summary>
        public Cabinet()
        {
            // Defaults are set through the property setters, so each default passes through
            // UpdateField just as a user edit would.
            CabinetName         = Constants.NewCabinetName;
            // Setting CabinetId clears IsNew, so IsNew must be reset after it. This is why IsNew =
            // true comes later in the constructor.
            CabinetId           = Guid.NewGuid();
            SubPathPattern      = Constants.DefaultSubPathPattern;
            // The default size is expected to be at least Constants.MinimumCabinetSize, otherwise
            // a new cabinet fails its own MaximumSize check.
            MaximumSize         = Constants.DefaultCabinetSize;
            Documents           = new List<EvroNo.Common.Model.Document>();
            Statistics          = new List<CabinetStatistic>();
            // This must follow the CabinetId assignment above, which sets IsNew to false. Moving
            // it earlier would leave a freshly built cabinet marked as not new.
            IsNew               = true;
            CanSearch           = true;
            CanAddDocuments     = true;
        }

        /// <summary>
        /// Gets or sets the cabinet id.
        /// </summary>
        /// <value>The cabinet id.</value>
        public Guid CabinetId
        {
            get { return _cabinetId; }
            // Assigning any id, including one loaded from storage, marks the object as existing
            // rather than new.
            set { UpdateField(ref _cabinetId, value, "CabinetId"); IsNew = false; }
        }

        /// <summary>
        /// Gets or sets the name of the cabinet.
        /// </summary>
        /// <value>The name of the cabinet.</value>
        public string CabinetName
        {
            get { return _cabinetName; }
            set { UpdateField(ref _cabinetName, value, "CabinetName"); }
        }

        /// <summary>
        /// Gets or sets a flag indicating if the cabinet can be searched.
        /// </summary>
        /// <value>A flag indicating if the cabinet can searched.</value>
        public bool? CanSearch
        {
            get { return _canSearch; }
            set { UpdateField(ref _canSearch, value, "CanSearch"); }
        }

        /// <summary>
        /// Gets or sets a flag indicating if documents can be added to the cabinet.
        /// </summary>
        /// <value>A flag indicating if documents can be added to the cabinet.</value>
        public bool? CanAddDocuments
        {
            get { return _canAddDocuments; }
            set { UpdateField(ref _canAddDocuments, value, "CanAddDocuments"); }
        }

        /// <summary>
        /// Gets or sets the root path for the cabinet on the server.
        /// </summary>
        /// <value>The root path for the cabinet on the server.</value>
        public string RootPath
        {
            get { return _rootPath; }
            set { UpdateField(ref _rootPath, value, "RootPath"); }
        }

        /// <summary>
        /// Gets or sets the maximum size allocated to this cabinet.
        /// </summary>
        /// <value>The maximum size for the cabinet.</value>
        public long MaximumSize
        {
            get { return _maximumSize; }
            set { UpdateField(ref _maximumSize, value, "MaximumSize"); }
        }

        /// <summary>
        /// Gets or sets the cabinet condition value a.
        /// </summary>
        /// <value>The cabinet condition value a.</value>
        public string ConditionValueA
        {
            get { return _conditionValueA; }
            set { UpdateField(ref _conditionValueA, value, "ConditionValueA"); }
        }

        /// <summary>
        /// Gets or sets the cabinet condition operator.
        /// </summary>
        /// <value>The cabinet condition operator.</value>
        public int? ConditionOperator
        {
            get { return _conditionOperator; }
            set { UpdateField(ref _conditionOperator, value, "ConditionOperator"); }
        }

        /// <summary>
        /// Gets or sets the condition operator enumeration.
        /// </summary>
        /// <value>The condition operator enumeration.</value>
        public ConditionOperators ConditionOperatorEnum
        {
            // A null operator reads as Equal, so a cabinet with no stored operator behaves as an
            // equality condition. Any int value stored in ConditionOperator is cast through, even
            // one that is not a defined ConditionOperators member.
            get { return (ConditionOperators) (ConditionOperator ?? (int) ConditionOperators.Equal); }
            // Writing the enum stores its int value, so the change goes through the
            // ConditionOperator setter and UpdateField.
            set { ConditionOperator = (int) value; }
        }

        /// <summary>
        /// Gets or sets the cabinet condition value b.
        /// </summary>
        /// <value>The cabinet condition value b.</value>
        public string ConditionValueB
        {
            get { return _conditionValueB; }
            set { UpdateField(ref _conditionValueB, value, "ConditionValueB"); }
        }

        /// <summary>
        /// Gets or sets the sub path pattern.
        /// </summary>
        /// <value>The sub path pattern.</value>
        public string SubPathPattern
        {
            get { return _subPathPattern; }
            set { UpdateField(ref _subPathPattern, value, "SubPathPattern"); }
        }

        /// <inherit-doc/>
        public override string this[string propertyName]
        {
            // Returns an empty string when the named property is valid, or for any property name
            // that is not listed. Otherwise it returns the first failing message, with checks made
            // in order: required, then length, then characters.
            get
            {
                switch (propertyName)
                {
                    case "CabinetName":
                        // This check must come first, because the length check below dereferences
                        // _cabinetName.
                        if (string.IsNullOrEmpty(_cabinetName)) return ErrorMessages.CabinetNameRequired;
                        if (_cabinetName.Length > Constants.CabinetNameMaxLength) return ErrorMessages.CabinetNameTooLong;
                        // Cabinet names are validated with false as the second argument, while
                        // metadata field names pass true, so the two use different name rules.
                        if (!Helper.IsValidName(_cabinetName, false))  return ErrorMessages.InvalidNameCharacters;
                        break;

                    case "RootPath":
                        if (string.IsNullOrEmpty(_rootPath))    return ErrorMessages.RootPathRequired;
                        if (_rootPath.Length > Constants.RootPathMaxLength) return ErrorMessages.RootPathTooLong;
                        break;

                    case "SubPathPattern":
                        // There is no null guard here. A null SubPathPattern makes this line
                        // throw, so the constructor's default must stay non-null.
                        if (_subPathPattern.Length > Constants.SubPathPatternMaxLength) return ErrorMessages.SubPathPatternTooLong;
                        break;

                    case "ConditionValueA":
                        // Null is allowed for a condition value; only an over-long value is
                        // rejected.
                        if (_conditionValueA != null && _conditionValueA.Length > Constants.ConditionValueMaxLength) return ErrorMessages.ConditionValueTooLong;
                        break;

                    case "ConditionValueB":
                        if (_conditionValueB != null && _conditionValueB.Length > Constants.ConditionValueMaxLength) return ErrorMessages.ConditionValueTooLong;
                        break;

                    case "MaximumSize":
                        // Zero or any value below the minimum is rejected. There is no upper
                        // bound.
                        if (_maximumSize < Constants.MinimumCabinetSize) return ErrorMessages.InvalidMaximumSize;
                        break;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the statistics for this cabinet.
        /// </summary>
        /// <value>The statistics for this cabinet.</value>
        public List<CabinetStatistic> Statistics { get; set; }

        /// <summary>
        /// Gets or sets the documents in this cabinet.
        /// </summary>
        /// <value>The documents in this cabinet.</value>
        public List<EvroNo.Common.Model.Document> Documents { get; set; }
    }
}
