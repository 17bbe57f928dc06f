using System.Windows;
using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for UserView.xaml
    /// </summary>
    public partial class UserView : UserControl
    {
        public UserView()
        {
            // InitializeComponent loads UserView.xaml; named elements are null before it runs.
            InitializeComponent();
        }
    }
}
