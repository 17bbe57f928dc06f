namespace EvroNo.Server.Maintenance.Utility.ViewModels
{
	#region Using Directives

	using System.Windows.Input;
	using Models;
	using Commands;

	#endregion

	public class MainMenuViewModel : ViewModel
	{
		#region Constructor

		public MainMenuViewModel()
		{
		}
		
		#endregion

		#region Properties

		public ICommand UpdateDatabaseCommand { get; private set; }

		public ViewModel NewPage { get; private set; }

		#endregion
	}
}
