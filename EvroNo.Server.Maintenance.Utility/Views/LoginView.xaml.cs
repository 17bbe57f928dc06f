/*
 * Hosts the login controls and copies the password box's text into LoginViewModel.LoginPassword on
 * every change; a DataContext of any other type makes that cast throw.
 */
using EvroNo.Server.Maintenance.Utility.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace EvroNo.Server.Maintenance.Utility.Views
{
	/// <summary>
	/// Interaction logic for LoginView.xaml
	/// </summary>
	public partial class LoginView : UserControl
	{
		public LoginView()
		{
			this.InitializeComponent();
		}

		void LoginPasswordPasswordChanged(object sender, RoutedEventArgs e)
		{
			((LoginViewModel)this.DataContext).LoginPassword = this.LoginPassword.Password;
		}
	}
}
