using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for GroupView.xaml
    /// </summary>
    public partial class GroupView : UserControl
    {
        public GroupView()
        {
            // InitializeComponent loads GroupView.xaml and must run before any named element is
            // used.
            InitializeComponent();
        }
    }
}
