using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for TagEditorDateTimeView.xaml
    /// </summary>
    public partial class TagEditorDateTimeView : UserControl
    {
        public TagEditorDateTimeView()
        {
            // InitializeComponent loads TagEditorDateTimeView.xaml; named elements are null before
            // it runs.
            InitializeComponent();
        }
    }
}
