// Stand-in for the Telerik WPF controls: GridViewDataColumn, a RadGridView column that shows its
// member as text and edits it in a text box.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A column that shows its member as text, formatted with
    /// <see cref="GridViewColumn.DataFormatString"/>.
    /// </summary>
    public class GridViewDataColumn : GridViewColumn
    {
        /// <summary>
        /// Creates the text block a cell shows.
        /// </summary>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var text = new TextBlock { TextAlignment = TextAlignment, Margin = new Thickness(2, 0, 2, 0) };
            var binding = CreateCellBinding(true);
            if (binding != null)
            {
                text.SetBinding(TextBlock.TextProperty, binding);
            }
            return text;
        }

        /// <summary>
        /// Creates the text box a cell is edited in; it edits the unformatted value.
        /// </summary>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var box = new TextBox { TextAlignment = TextAlignment };
            var binding = CreateCellBinding(false);
            if (binding != null)
            {
                box.SetBinding(TextBox.TextProperty, binding);
            }
            return box;
        }
    }
}
