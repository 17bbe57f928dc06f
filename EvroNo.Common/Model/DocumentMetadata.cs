using System;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This object represents a metadata field value associated with a document in a cabinet.
    /// </summary>
    public class DocumentMetadata : BusinessObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentMetadata"/> class.
        /// </summary>
        public DocumentMetadata()
        {
            // Each instance gets a fresh id on construction. A loaded value overwrites it through
            // the auto-property.
            DocumentMetadataId = Guid.NewGuid();
        }

        /// <summary>
        /// Gets or sets the document metadata id.
        /// </summary>
        /// <value>The document metadata id.</value>
        public Guid DocumentMetadataId { get; set; }

        /// <summary>
        /// Gets or sets the document id.
        /// </summary>
        /// <value>The document id.</value>
        public Guid DocumentId { get; set; }

        /// <summary>
        /// Gets or sets the metadata field id.
        /// </summary>
        /// <value>The metadata field id.</value>
        public Guid MetadataFieldId { get; set; }

        /// <summary>
        /// Gets or sets the string value.
        /// </summary>
        /// <value>The string value.</value>
        public string StringValue { get; set; }

        /// <summary>
        /// Gets or sets the integer value.
        /// </summary>
        /// <value>The integer value.</value>
        public long? IntegerValue { get; set; }

        /// <summary>
        /// Gets or sets the date time value.
        /// </summary>
        /// <value>The date time value.</value>
        public DateTime? DateTimeValue { get; set; }

        /// <summary>
        /// Gets or sets the boolean value.
        /// </summary>
        /// <value>The boolean value.</value>
        public bool? BooleanValue { get; set; }

        /// <summary>
        /// Gets or sets the float value.
        /// </summary>
        /// <value>The float value.</value>
        public double? FloatValue { get; set; }

        #region Navigation properties

        /// <summary>
        /// Gets or sets the document that is being described by this metadata
        /// value.
        /// </summary>
        /// <value>The document that is being described by this metadata
        /// value.</value>
        public virtual Document Document { get; set; }

        /// <summary>
        /// Gets or sets the metadata field that is being described by this
        /// metadata value.
        /// </summary>
        /// <value>The metadata field that is being described by this
        /// metadata value.</value>
        public virtual MetadataField MetadataField { get; set; }

        #endregion
    }
}
