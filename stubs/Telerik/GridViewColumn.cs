// Stand-in for the Telerik WPF controls: GridViewColumn, the base of RadGridView's columns. It is
// a WPF DataGrid column underneath; the Telerik names map onto the DataGridColumn members.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A column of a <see cref="RadGridView"/> that shows one member of each row.
    /// </summary>
    public abstract class GridViewColumn : DataGridBoundColumn
    {
        /// <summary>
        /// Gets or sets the name that identifies the column in the grid.
        /// </summary>
        public string UniqueName { get; set; }

        /// <summary>
        /// Gets or sets the binding to the row member the column shows.
        /// </summary>
        public Binding DataMemberBinding
        {
            get { return Binding as Binding; }
            set { Binding = value; }
        }

        /// <summary>
        /// Gets or sets the composite format the value is shown with, e.g. "{0:N0}"; null shows
        /// the value as it is.
        /// </summary>
        public string DataFormatString { get; set; }

        /// <summary>
        /// Gets or sets whether the column is shown.
        /// </summary>
        public bool IsVisible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Gets or sets whether the user can resize the column.
        /// </summary>
        public bool IsResizable
        {
            get { return CanUserResize; }
            set { CanUserResize = value; }
        }

        /// <summary>
        /// Gets or sets whether the user can sort the rows by the column.
        /// </summary>
        public bool IsSortable
        {
            get { return CanUserSort; }
            set { CanUserSort = value; }
        }

        /// <summary>
        /// Gets or sets the alignment of the column's cell content.
        /// </summary>
        public TextAlignment TextAlignment { get; set; }

        /// <summary>
        /// Creates a cell's binding from <see cref="DataMemberBinding"/> (one per cell, as a
        /// binding in use cannot change), with <see cref="DataFormatString"/> when formatted.
        /// Returns null when the column has no binding.
        /// </summary>
        protected Binding CreateCellBinding(bool formatted)
        {
            var source = DataMemberBinding;
            if (source == null)
            {
                return null;
            }
            var binding = new Binding
                {
                    Path = source.Path,
                    Converter = source.Converter,
                    ConverterParameter = source.ConverterParameter,
                    ConverterCulture = source.ConverterCulture,
                };
            if (formatted && !string.IsNullOrEmpty(DataFormatString))
            {
                binding.StringFormat = DataFormatString;
            }
            return binding;
        }
    }
}
