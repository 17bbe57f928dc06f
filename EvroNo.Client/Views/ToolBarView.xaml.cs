using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for ToolBarView.xaml
    /// </summary>
    public partial class ToolBarView : UserControl
    {
        public ToolBarView()
        {
            // InitializeComponent loads ToolBarView.xaml; named elements are null before it runs.
            InitializeComponent();
        }
    }
}
