using System.Windows.Controls;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for SearchBoxView.xaml
    /// </summary>
    public partial class SearchBoxView : UserControl
    {
        public SearchBoxView()
        {
            // InitializeComponent loads SearchBoxView.xaml; named elements are null before it
            // runs.
            InitializeComponent();
        }
    }
}
