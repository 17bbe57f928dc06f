/*
 * Code-behind for a user control that only loads its XAML layout and adds no logic.
 */
using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for TagEditorStringMultipleChoiceView.xaml
    /// </summary>
    public partial class TagEditorStringMultipleChoiceView : UserControl
    {
        public TagEditorStringMultipleChoiceView()
        {
            InitializeComponent();
        }
    }
}
