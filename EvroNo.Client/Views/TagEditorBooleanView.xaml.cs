using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for TagEditorBooleanView.xaml
    /// </summary>
    public partial class TagEditorBooleanView : UserControl
    {
        public TagEditorBooleanView()
        {
            // InitializeComponent loads TagEditorBooleanView.xaml; named elements are null before
            // it runs.
            InitializeComponent();
        }
    }
}
