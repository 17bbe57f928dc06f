/*
 * Code-behind for the cabinet view; the constructor only loads its XAML-defined layout.
 */
namespace EvroNo.Client.Views
{
    public partial class CabinetView
    {
        public CabinetView()
        {
            InitializeComponent();
        }
    }
}
