using System;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// One column of the document grid, as named in a user's column string.
    /// </summary>
    public class GridColumn
    {
        /// <summary>
        /// Gets or sets the column name: a standard column name or a tag name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the id of the tag shown; empty for a standard column.
        /// </summary>
        public Guid MetadataFieldId { get; set; }

        /// <summary>
        /// Gets or sets the heading shown.
        /// </summary>
        public string HeaderText { get; set; }

        /// <summary>
        /// Gets or sets the name of the row property the column binds to.
        /// </summary>
        public string DataField { get; set; }

        /// <summary>
        /// Gets or sets the column type; <see cref="Constants.ColumnTypeImage"/> for an image.
        /// </summary>
        public string ColumnType { get; set; }

        /// <summary>
        /// Gets or sets the format of the values shown.
        /// </summary>
        public string DataFormatString { get; set; }

        /// <summary>
        /// Gets or sets the alignment of the values shown.
        /// </summary>
        public Alignment Alignment { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the column is shown.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the column can be resized.
        /// </summary>
        public bool Resizable { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the column can be sorted.
        /// </summary>
        public bool Sortable { get; set; }
    }
}
