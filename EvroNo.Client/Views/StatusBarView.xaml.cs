using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for StatusBarView.xaml
    /// </summary>
    public partial class StatusBarView : UserControl
    {
        public StatusBarView()
        {
            // InitializeComponent loads StatusBarView.xaml; named elements are null before it
            // runs.
            InitializeComponent();
        }
    }
}
