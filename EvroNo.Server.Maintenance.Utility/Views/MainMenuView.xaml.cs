using System.Windows.Controls;

namespace EvroNo.Server.Maintenance.Utility.Views
{
	/// <summary>
	/// Interaction logic for MainMenuView.xaml
	/// </summary>
	public partial class MainMenuView : UserControl
	{
		public MainMenuView()
		{
			// InitializeComponent loads the XAML; named elements stay null before it.
			this.InitializeComponent();
		}
	}
}
