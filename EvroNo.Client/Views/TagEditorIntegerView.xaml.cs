using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for TagEditorIntegerView.xaml
    /// </summary>
    public partial class TagEditorIntegerView : UserControl
    {
        public TagEditorIntegerView()
        {
            // InitializeComponent loads TagEditorIntegerView.xaml; named elements are null before
            // it runs.
            InitializeComponent();
        }
    }
}
