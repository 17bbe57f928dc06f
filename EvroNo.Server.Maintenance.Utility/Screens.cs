/*
 * Screens that MainViewModel.ShowScreen can switch to, each mapped to a new view model.
 */
namespace EvroNo.Server.Maintenance.Utility
{
	public enum Screens
	{
		Login,
		MainMenu,
		DatabaseUpdate
	}
}
