/*
 * Code-behind for the change-password view; it only loads its XAML layout.
 */
namespace EvroNo.Client.Views {
    public partial class ChangePasswordView {
        public ChangePasswordView() {
            InitializeComponent();
        }
    }
}
