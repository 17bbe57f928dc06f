using System;
using System.Collections.Generic;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This object represents a metadata field.
    /// </summary>
    public class MetadataField : BusinessObject
    {
        /// <summary>
        /// FieldType keeps the raw int. Callers use FieldTypeEnum for the typed view of the same
        /// value.
        /// </summary>
        private Guid _metadataFieldId;
        private string _metadataFieldName;
        private bool _isActive;
        private int _fieldType;
        private string _emptyValue;
        private bool _restrictToChoices;
        private Guid _parentMetadataFieldId;
        private bool? _multipleChoice;
        private int? _decimalPlaces;
        private string _minimum;
        private string _maximum;
        private string _defaultValue;
        private int? _maximumLength;
        private bool? _isRequired;

        /// <summary>
        /// Initializes a new instance of the <see cref="MetadataField"/> class.
        /// </summary>
        public MetadataField()
        {
            // Setting the id clears IsNew, so IsNew is set again last in this constructor.
            MetadataFieldId     = Guid.NewGuid();
            MetadataFieldName   = Constants.NewMetadataFieldName;
            IsActive            = true;
            // Goes through FieldType, so the stored int becomes (int)MetadataFieldTypes.String.
            FieldTypeEnum       = MetadataFieldTypes.String;
            MultipleChoice      = false;
            DecimalPlaces       = 0;
            RestrictToChoices   = false;
            // Minimum and Maximum start empty rather than null, and are kept as strings whatever
            // the field type.
            Minimum             = string.Empty;
            Maximum             = string.Empty;
            // The default maximum length for text fields is 100 characters.
            MaximumLength       = Constants.MaximumSingleLineTextBoxLength;
            IsRequired          = false;
            // This must stay after the MetadataFieldId assignment, whose setter resets IsNew to
            // false.
            IsNew               = true;
        }

        /// <summary>
        /// Gets or sets the metadata field id.
        /// </summary>
        /// <value>The metadata field id.</value>
        public Guid MetadataFieldId
        {
            get { return _metadataFieldId; }
            // Any id assignment, including from a load, marks the field as no longer new.
            set { UpdateField(ref _metadataFieldId, value, "MetadataFieldId"); IsNew = false; }
        }

        /// <summary>
        /// Gets or sets the parent metadata field id. If this is blank, then
        /// this metadata field is a template. If it references the metadata field,
        /// it is a clone of that metadata field.
        /// </summary>
        /// <value>The parent metadata field id.</value>
        public Guid ParentMetadataFieldId
        {
            get { return _parentMetadataFieldId; }
            // Guid.Empty, the default when this is never set, is what the summary calls blank,
            // which marks the field as a template.
            set { UpdateField(ref _parentMetadataFieldId, value, "ParentMetadataFieldId"); }
        }

        /// <summary>
        /// Gets or sets the name of the metadata field.
        /// </summary>
        /// <value>The name of the metadata field.</value>
        public string MetadataFieldName
        {
            get { return _metadataFieldName; }
            set { UpdateField(ref _metadataFieldName, value, "MetadataFieldName"); }
        }

        /// <summary>
        /// Gets or sets a flag indicating if the metadata field is active.
        /// </summary>
        /// <value>If <c>true</c>, the metadata field is active.</value>
        public bool IsActive
        {
            get { return _isActive; }
            set { UpdateField(ref _isActive, value, "IsActive"); }
        }

        /// <summary>
        /// Gets or sets the metadata field data type.
        /// </summary>
        /// <value>The metadata field data type.</value>
        public int FieldType
        {
            get { return _fieldType; }
            set { UpdateField(ref _fieldType, value, "FieldType"); }
        }

        /// <summary>
        /// Gets or sets the metadata field data type enum.
        /// </summary>
        /// <value>The metadata field data type enum.</value>
        public MetadataFieldTypes FieldTypeEnum
        {
            // This is a plain cast, so an undefined int in FieldType yields an undefined enum
            // value rather than an error.
            get { return (MetadataFieldTypes) FieldType; }
            set { FieldType = (int) value; }
        }

        /// <summary>
        /// Gets or sets the metadata empty value.
        /// </summary>
        /// <value>The metadata empty value.</value>
        public string EmptyValue
        {
            get { return _emptyValue; }
            set { UpdateField(ref _emptyValue, value, "EmptyValue"); }
        }

        /// <summary>
        /// Gets or sets a flag indicating if the metadata field should be restricted to the specified choices.
        /// </summary>
        /// <value>If <c>true</c>, then the metadata field should be restricted to the specified choices.</value>
        public bool RestrictToChoices
        {
            get { return _restrictToChoices; }
            set { UpdateField(ref _restrictToChoices, value, "RestrictToChoices"); }
        }

        /// <summary>
        /// Gets or sets a flag indicating of a multi choice combo box should be used.
        /// </summary>
        /// <value>If <c>true</c>, a multi-choice combo box should used.</value>
        public bool? MultipleChoice
        {
            get { return _multipleChoice; }
            set { UpdateField(ref _multipleChoice, value, "MultipleChoice");  }
        }

        /// <summary>
        /// Gets or sets the decimal places for number fields.
        /// </summary>
        /// <value>The decimal places.</value>
        public int? DecimalPlaces
        {
            get { return _decimalPlaces; }
            set { UpdateField(ref _decimalPlaces, value, "DecimalPlaces"); }
        }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <value>The minimum.</value>
        public string Minimum
        {
            get { return _minimum; }
            set { UpdateField(ref _minimum, value, "Minimum"); }
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>The maximum.</value>
        public string Maximum
        {
            get { return _maximum; }
            set { UpdateField(ref _maximum, value, "Maximum"); }
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public string DefaultValue
        {
            get { return _defaultValue; }
            set { UpdateField(ref _defaultValue, value, "DefaultValue"); }
        }

        /// <summary>
        /// Gets or sets the maximum length of text fields.
        /// </summary>
        /// <value>
        /// The maximum length of text fields.
        /// </value>
        public int? MaximumLength
        {
            get { return _maximumLength; }
            set { UpdateField(ref _maximumLength, value, "MaximumLength"); }
        }

        /// <summary>
        /// Gets or sets a flag indicating if the metadata field is required.
        /// </summary>
        /// <value><c>true</c> if this instance is required; otherwise, <c>false</c>.</value>
        public bool? IsRequired
        {
            get { return _isRequired; }
            set { UpdateField(ref _isRequired, value, "IsRequired"); }
        }

        /// <inherit-doc/>
        public override string this[string propertyName]
        {
            get
            {
                // The empty string means valid. Only the name, EmptyValue and DefaultValue are
                // checked; numeric and range settings are not validated here.
                switch (propertyName)
                {
                    case "MetadataFieldName":
                        if (string.IsNullOrEmpty(_metadataFieldName)) return ErrorMessages.MetadataFieldNameRequired;
                        if (_metadataFieldName.Length > Constants.MetadataFieldNameMaxLength) return ErrorMessages.MetadataFieldNameTooLong;
                        // Passing true selects a different name rule from the one cabinets use,
                        // which pass false.
                        if (!Helper.IsValidName(_metadataFieldName, true)) return ErrorMessages.InvalidNameCharacters;

                        break;

                    case "EmptyValue":
                        // Null and empty are both accepted. Only length above
                        // Constants.MetadataMaximumStringLength fails.
                        if (!string.IsNullOrEmpty(_emptyValue) && _emptyValue.Length > Constants.MetadataMaximumStringLength) return ErrorMessages.EmptyValueTooLong;
                        break;

                    case "DefaultValue":
                        if (!string.IsNullOrEmpty(_defaultValue) && _defaultValue.Length > Constants.MetadataMaximumStringLength) return ErrorMessages.DefaultValueTooLong;
                        break;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the values that have been associated with documents.
        /// </summary>
        /// <value>The values that have been associated to documents.</value>
        public virtual List<DocumentMetadata> Values { get; set; }        

        /// <summary>
        /// Gets or sets the valid choices for the metadata field.
        /// </summary>
        /// <value>The valid choices for the metadata field.</value>
        public virtual List<MetadataFieldChoice> Choices { get; set; }              
    }
}
