// Stand-in for the Telerik WPF controls: GridViewColumnEventArgs, the data of RadGridView's column
// events (ColumnReordered).
using System;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Names the column an event is about.
    /// </summary>
    public class GridViewColumnEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data for a column.
        /// </summary>
        public GridViewColumnEventArgs(GridViewColumn column)
        {
            Column = column;
        }

        /// <summary>
        /// Gets the column the event is about.
        /// </summary>
        public GridViewColumn Column { get; private set; }
    }
}
