using System.Windows;
using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for ServerView.xaml
    /// </summary>
    public partial class ServerView : UserControl
    {
        public ServerView()
        {
            // InitializeComponent loads ServerView.xaml; named elements are null before it runs.
            InitializeComponent();
        }
    }
}
