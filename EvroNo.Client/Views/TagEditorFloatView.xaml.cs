using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for TagEditorFloatView.xaml
    /// </summary>
    public partial class TagEditorFloatView : UserControl
    {
        public TagEditorFloatView()
        {
            // InitializeComponent loads TagEditorFloatView.xaml; named elements are null before it
            // runs.
            InitializeComponent();
        }
    }
}
