/*
 * View model of the main window: it holds the current screen, starts on the login screen, and
 * handles the exit and show-screen commands that screens raise through UtilityCommands. Each
 * switch builds a new view model, so a screen's state, such as login attempts or loaded updates,
 * is not kept when it is shown again.
 */
namespace EvroNo.Server.Maintenance.Utility.ViewModels
{
	#region Using Directives

	using System;
	using System.Windows;
	using EvroNo.Common;
	using Commands;

	#endregion

	public class MainViewModel : WindowViewModel
	{
		#region Field

		private ViewModel _screen;

		#endregion

		#region Constructor

		public MainViewModel()
		{
			this.Title = string.Format("{0} Maintenance Utility", Constants.ProductName);
			this.RegisterCommand(UtilityCommands.ExitCommand, fn => true, this.Exit);
			this.RegisterCommand(UtilityCommands.ShowScreenCommand, CanShowScreen, this.ShowScreen);

			this.Screen = new LoginViewModel();
		}

		#endregion

		#region Properties

		public string Title { get; private set; }

		public ViewModel Screen
		{
			get { return _screen; }
			
			set { this.UpdateProperty(ref _screen, value, "Screen"); }
		}

		#endregion

		#region Methods

		private void Exit(object parameter)
		{
			// Closes the window with a true result through WindowViewModel.OnClose.
			this.OnClose(true);
		}

		private static bool CanShowScreen(object parameter)
		{
			return true;
		}

		private void ShowScreen(object parameter)
		{
			// Parsing the parameter's text accepts a Screens value, its name or its number, e.g.
			// "2" gives DatabaseUpdate; an unknown name throws ArgumentException, and a null
			// parameter also throws.
			var screen = (Screens)Enum.Parse(typeof(Screens), parameter.ToString());
			switch (screen)
			{
				case Screens.Login:
					this.Screen = new LoginViewModel();
					break;
				
				case Screens.MainMenu:
					this.Screen = new MainMenuViewModel();
					break;

				case Screens.DatabaseUpdate:
					this.Screen = new DatabaseUpdateViewModel();
					break;
			}
		}

		#endregion
	}
}
