/*
 * Constructs the view; InitializeComponent loads and connects its XAML markup.
 */
namespace EvroNo.Client.Views
{
    public partial class EditDocumentView
    {
        public EditDocumentView()
        {
            InitializeComponent();
        }
    }
}
