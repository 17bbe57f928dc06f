// Stand-in for the Telerik WPF controls: GridViewImageColumn, a RadGridView column that shows its
// member (an image source, e.g. a BitmapSource) as an image.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A column that shows its member as an image; its cells are not edited.
    /// </summary>
    public class GridViewImageColumn : GridViewColumn
    {
        /// <summary>
        /// Gets or sets the width of each image; NaN (the default) sizes it to the image.
        /// </summary>
        public double ImageWidth { get; set; } = double.NaN;

        /// <summary>
        /// Gets or sets the height of each image; NaN (the default) sizes it to the image.
        /// </summary>
        public double ImageHeight { get; set; } = double.NaN;

        /// <summary>
        /// Gets or sets how each image fills its size; Uniform by default.
        /// </summary>
        public Stretch ImageStretch { get; set; } = Stretch.Uniform;

        /// <summary>
        /// Creates the image a cell shows, placed by <see cref="GridViewColumn.TextAlignment"/>.
        /// </summary>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var image = new Image { Width = ImageWidth, Height = ImageHeight, Stretch = ImageStretch };
            if (TextAlignment == TextAlignment.Center)
            {
                image.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else if (TextAlignment == TextAlignment.Right)
            {
                image.HorizontalAlignment = HorizontalAlignment.Right;
            }
            else
            {
                image.HorizontalAlignment = HorizontalAlignment.Left;
            }
            var binding = CreateCellBinding(false);
            if (binding != null)
            {
                image.SetBinding(Image.SourceProperty, binding);
            }
            return image;
        }

        /// <summary>
        /// Images are not edited: the editing cell shows the same image.
        /// </summary>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }
}
