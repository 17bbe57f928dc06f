/*
 * Loads the users view layout and turns a double-click on its grid into an edit request on the
 * bound view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroNo.Client.Views
{
    /// <summary>
    /// Interaction logic for UsersView.xaml
    /// </summary>
    public partial class UsersView : UserControl
    {
        public UsersView()
        {
            InitializeComponent();
        }

        private void GridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks are ignored unless the DataContext is a UsersViewModel.
            if (DataContext is ViewModels.UsersViewModel)
                (DataContext as ViewModels.UsersViewModel).EditItem();
        }
    }
}
