// Stand-in for the Telerik WPF controls: RadGridView, a plain WPF DataGrid whose Columns,
// SelectedItems and ColumnReordered carry the Telerik types the client's code uses.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A data grid. Its columns are <see cref="GridViewColumn"/>s; everything else is the WPF
    /// <see cref="DataGrid"/>'s.
    /// </summary>
    public class RadGridView : DataGrid
    {
        /// <summary>
        /// Creates an empty grid.
        /// </summary>
        public RadGridView()
        {
            Columns = new ObservableCollection<GridViewColumn>();
            Columns.CollectionChanged += OnColumnsChanged;
            SelectedItems = new ObservableItemCollection<object>();
        }

        /// <summary>
        /// Gets the grid's columns. Adding or removing one here adds it to or removes it from the
        /// underlying DataGrid; their order on screen is each column's DisplayIndex.
        /// </summary>
        public new ObservableCollection<GridViewColumn> Columns { get; }

        /// <summary>
        /// Gets the selected rows' items. The same collection follows every later change of the
        /// selection.
        /// </summary>
        public new ObservableItemCollection<object> SelectedItems { get; }

        /// <summary>
        /// Occurs when the user has moved a column to another position.
        /// </summary>
        public new event EventHandler<GridViewColumnEventArgs> ColumnReordered;

        /// <summary>
        /// Keeps <see cref="SelectedItems"/> in step with the selection.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectedItems.Update(e.RemovedItems, e.AddedItems);
        }

        /// <summary>
        /// Raises <see cref="ColumnReordered"/> for the moved column.
        /// </summary>
        protected override void OnColumnReordered(DataGridColumnEventArgs e)
        {
            base.OnColumnReordered(e);
            var handler = ColumnReordered;
            if (handler != null)
            {
                handler(this, new GridViewColumnEventArgs(e.Column as GridViewColumn));
            }
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A move changes no column; where a column shows is its DisplayIndex.
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                return;
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                base.Columns.Clear();
                foreach (var column in Columns)
                {
                    base.Columns.Add(column);
                }
                return;
            }
            if (e.OldItems != null)
            {
                foreach (GridViewColumn column in e.OldItems)
                {
                    base.Columns.Remove(column);
                }
            }
            if (e.NewItems != null)
            {
                foreach (GridViewColumn column in e.NewItems)
                {
                    base.Columns.Add(column);
                }
            }
        }
    }
}
