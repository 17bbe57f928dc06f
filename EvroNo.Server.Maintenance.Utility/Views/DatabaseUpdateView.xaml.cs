using System.Windows.Controls;

namespace EvroNo.Server.Maintenance.Utility.Views
{
	/// <summary>
	/// Interaction logic for DatabaseUpdateView.xaml
	/// </summary>
	public partial class DatabaseUpdateView : UserControl
	{
		public DatabaseUpdateView()
		{
			// InitializeComponent loads the XAML; named elements stay null until it runs.
			this.InitializeComponent();
		}
	}
}
