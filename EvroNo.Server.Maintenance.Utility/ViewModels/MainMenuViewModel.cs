/*
 * Main menu screen with one command, which asks through UtilityCommands.ShowScreenCommand for the
 * database update screen; a fresh update screen is built each time.
 */
namespace EvroNo.Server.Maintenance.Utility.ViewModels
{
	#region Using Directives

	using System.Windows.Input;
	using Commands;

	#endregion

	public class MainMenuViewModel : ViewModel
	{
		#region Constructor

		public MainMenuViewModel()
		{
			this.UpdateDatabaseCommand = new RelayCommand(UpdateDatabase);
		}
		
		#endregion

		#region Properties

		public ICommand UpdateDatabaseCommand { get; private set; }

		public ViewModel NewPage { get; private set; }

		#endregion

		#region Methods

		private static void UpdateDatabase(object parameter)
		{
			UtilityCommands.ShowScreenCommand.Execute(Screens.DatabaseUpdate, null);
		}

		#endregion
	}
}
