/*
 * Ties a WPF property to the static preview manager: setting PreviewPath shows that file in the
 * hosted child's window or closes the preview, and resizing the child resizes the preview.
 */
using System.Windows;
using System.Windows.Forms.Integration;

namespace EvroNo.Client.Controls
{
    /// <summary>
    /// Shows the preview of the file PreviewPath names in its Windows Forms child; an empty path
    /// closes the preview.
    /// </summary>
    public class PreviewContentPresenter : WindowsFormsHost
    {
        public static readonly DependencyProperty PreviewPathProperty =
            DependencyProperty.Register("PreviewPath", typeof(string), typeof(PreviewContentPresenter),
                                        new PropertyMetadata(null, (d, e) => ((PreviewContentPresenter)d).ShowPreview()));

        public PreviewContentPresenter()
        {
            ChildChanged += (sender, e) =>
            {
                if (Child != null)
                    Child.Resize += (s, a) => PreviewersManager.ResizePreview(Child.ClientRectangle);
            };
        }

        public string PreviewPath
        {
            get { return (string)GetValue(PreviewPathProperty); }
            set { SetValue(PreviewPathProperty, value); }
        }

        private void ShowPreview()
        {
            if (string.IsNullOrEmpty(PreviewPath) || Child == null)
                PreviewersManager.CloseStreamPreview();
            else
                PreviewersManager.ShowPreview(PreviewPath, Child.Handle, Child.ClientRectangle);
        }
    }
}
