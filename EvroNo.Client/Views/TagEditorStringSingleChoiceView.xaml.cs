/*
 * Code-behind for a user control that only loads its XAML layout and adds no logic.
 */
using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for TagEditorStringSingleChoiceView.xaml
    /// </summary>
    public partial class TagEditorStringSingleChoiceView : UserControl
    {
        public TagEditorStringSingleChoiceView()
        {
            InitializeComponent();
        }
    }
}
