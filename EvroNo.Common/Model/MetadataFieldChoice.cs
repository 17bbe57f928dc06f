using System;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This object is one of the values a metadata field may be restricted to.
    /// </summary>
    public class MetadataFieldChoice : BusinessObject
    {
        /// <summary>
        /// Gets or sets the metadata field id.
        /// </summary>
        public Guid MetadataFieldId { get; set; }

        /// <summary>
        /// Gets or sets the position of the choice in its list.
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// Gets or sets the choice.
        /// </summary>
        public string Choice { get; set; }

        #region Navigation properties

        /// <summary>
        /// Gets or sets the metadata field.
        /// </summary>
        public virtual MetadataField MetadataField { get; set; }

        #endregion
    }
}
