/*
 * Code-behind for the cabinets view: a grid double-click calls EditItem on the DataContext when it
 * is a CabinetsViewModel.
 */
using System.Windows.Input;
using EvroNo.Client.ViewModels;

namespace EvroNo.Client.Views
{
    public partial class CabinetsView
    {
        public CabinetsView()
        {
            InitializeComponent();
        }

        private void GridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A null DataContext or one of any other type leaves the double-click ignored.
            if (DataContext is CabinetsViewModel)
                (DataContext as CabinetsViewModel).EditItem();
        }
    }
}
