using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for MenuView.xaml
    /// </summary>
    public partial class MenuView : UserControl
    {
        public MenuView()
        {
            // InitializeComponent loads MenuView.xaml; named elements are null before it runs.
            InitializeComponent();
        }
    }
}
