/*
 * Builds the document grid's columns from the view model's column definitions once a
 * DocumentsViewModel arrives as DataContext, then forwards grid interactions to that view model.
 * Double-click closes the stream preview and opens a document, and column reordering reports the
 * new order as one comma-joined string of column names. Mouse and drag handlers share the
 * _mouseStart and _isDragging fields, so a drag started from this grid is refused when it comes
 * back over the grid itself. The splitter handler collapses or restores the second column of the
 * splitter's parent grid.
 */
namespace EvroNo.Client.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    using EvroNo.Client.Controls;
    using EvroNo.Client.ViewModels;

    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using EvroNo.Common;
    using EvroNo.Common.Model;

    using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

    /// <summary>
    /// Interaction logic for DocumentsView.xaml
    /// </summary>
    public partial class DocumentsView : UserControl
    {
        public DocumentsView()
        {
            this.InitializeComponent();
            DataContextChanged += (sender, e) =>
            {
                // Skips the designer and a DataContext cleared to null; any other
                // non-DocumentsViewModel value makes the cast below throw.
                if (App.IsDesignTime || this.DataContext == null)
                {
                    return;
                }
                var vm = (DocumentsViewModel)DataContext;
                this.SetupGrid(vm.GetColumnDefinitions());
                // Gives the view model a reference to the grid's SelectedItems collection, so it
                // reads the current selection without being told of each change.
                vm.SelectedSearchResults = this.Grid.SelectedItems;
            };
        }

        private void GridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The stream preview is closed before the document opens, whether or not the view
            // model is present.
            PreviewersManager.CloseStreamPreview();
            if (DataContext is DocumentsViewModel)
            {
                (DataContext as DocumentsViewModel).OpenDocument();
            }
        }

        /// <summary>
        /// Sets up grid columns
        /// </summary>
        /// <param name="columns">Column definitions to use for the grid columns</param>
        private void SetupGrid(IEnumerable<GridColumn> columns)
        {
            foreach (var item in columns)
            {
                GridViewColumn column;
                // Only the exact type ColumnTypeImage gets an image column; every other value,
                // including null, becomes a data column.
                if (item.ColumnType == Constants.ColumnTypeImage)
                {
                    // Images are fixed at 36 by 36 with Stretch.None, so a picture is not scaled
                    // to fit that box.
                    column = new GridViewImageColumn
                        {
                            UniqueName = item.Name,
                            Header = item.HeaderText,
                            DataFormatString = item.DataFormatString,
                            DataMemberBinding = new Binding(item.DataField),
                            IsVisible = item.Visible,
                            IsResizable = item.Resizable,
                            IsSortable = item.Sortable,
                            ImageWidth = 36,
                            ImageHeight = 36,
                            ImageStretch = System.Windows.Media.Stretch.None,
                        };
                }
                else 
                {
                    column = new GridViewDataColumn
                        {
                            UniqueName = item.Name,
                            Header = item.HeaderText,
                            DataFormatString = item.DataFormatString,
                            DataMemberBinding = new Binding(item.DataField),
                            IsVisible = item.Visible,
                            IsResizable = item.Resizable,
                            IsSortable = item.Sortable,
                        };
                }
                // Alignment values other than Center and Right leave the column's default text
                // alignment.
                if (item.Alignment == Alignment.Center)
                {
                    column.TextAlignment = System.Windows.TextAlignment.Center;
                }
                else if (item.Alignment == Alignment.Right)
                {
                    column.TextAlignment = System.Windows.TextAlignment.Right;
                }
                this.Grid.Columns.Add(column);
            }
        }

        private void GridColumnReordered(object sender, GridViewColumnEventArgs e)
        {
            // Leaves out the file-type image column and sorts by on-screen DisplayIndex, not
            // collection order; with Size at index 1 and Name at index 2 the result is
            // "Size,Name".
            var columnOrder = this.Grid.Columns.Where(c => c.UniqueName != Constants.ColumnNameFileTypeImage).OrderBy(c => c.DisplayIndex).Select(c => c.UniqueName);
            if (DataContext is DocumentsViewModel)
            {
                (DataContext as DocumentsViewModel).OnColumnsReOrdered(string.Join(",", columnOrder.ToArray()));
            }
        }


        /// <summary>
        /// Press position relative to the window root; GridMouseMove measures in the same
        /// coordinate space, so the two can be subtracted.
        /// </summary>
        private Point _mouseStart;
        private bool _isDragging;

        private void GridPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mouseStart = e.GetPosition(null);
            // Each new press starts with no drag, so the flag from an earlier gesture cannot
            // linger.
            _isDragging = false;
        }

        private void GridMouseMove(object sender, MouseEventArgs e)
        {
            var pt = e.GetPosition(null);
            var diff = _mouseStart - pt;
            if (!(DataContext is DocumentsViewModel)) return;
            // A move past the system drag distance on either axis starts a drag, so a purely
            // horizontal or vertical move does too.
            if (e.LeftButton == MouseButtonState.Pressed
                && (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance
                || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                // Set before the view model starts the drag, so DragOver and Drop on this same
                // grid see it and refuse the grid's own data.
                _isDragging = true;
                (DataContext as DocumentsViewModel).OnInitiateDrag(Grid);
            }
        }

        private void GridDragOver(object sender, DragEventArgs e)
        {
            if (!(_isDragging) && (DataContext is DocumentsViewModel))
            {
                // Copy is offered only when the view model accepts the data; otherwise the cursor
                // shows no drop.
                e.Effects = (DataContext as DocumentsViewModel).OnDragOver(e.Data) ? DragDropEffects.Copy : DragDropEffects.None;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            // Marked handled so the chosen effect is not overridden by further handling of the
            // event.
            e.Handled = true;
        }

        private void GridDrop(object sender, DragEventArgs e)
        {
            // Drops are passed on only when they come from outside this grid.
            if (!(_isDragging) && (DataContext is DocumentsViewModel))
            {
                (DataContext as DocumentsViewModel).OnDrop(e.Data);
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            // Cleared after every drop, accepted or not, so a later outside drag is not refused.
            _isDragging = false;
            e.Handled = true;
        }

        private void GridSplitter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var splitter = sender as GridSplitter;
            if (splitter != null)
            {
                // Expects the splitter's parent to be a Grid with at least two column definitions.
                var grid = splitter.Parent as System.Windows.Controls.Grid;
                if (!((bool)e.NewValue))
                {
                    // Auto width lets the column shrink to its content, so the hidden splitter
                    // takes no room.
                    grid.ColumnDefinitions[1].Width = new GridLength(0.0, GridUnitType.Auto);
                }
                if (((bool)e.NewValue))
                {
                    // A star width of 1 gives the column back a proportional share of the space
                    // when the splitter is shown.
                    grid.ColumnDefinitions[1].Width = new GridLength(1.0, GridUnitType.Star);
                }
            }
        }
    }
}
