using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for TagEditorStringView.xaml
    /// </summary>
    public partial class TagEditorStringView : UserControl
    {
        public TagEditorStringView()
        {
            // InitializeComponent loads TagEditorStringView.xaml; named elements are null before
            // it runs.
            InitializeComponent();
        }
    }
}
