/*
 * Lets an object judge and run commands, reporting through the handled flag whether it took each
 * one.
 */
namespace EvroNo.Server.Maintenance.Utility.Commands
{
	using System.Windows.Input;

	public interface ICommandSink
	{
		bool CanExecuteCommand(ICommand command, object parameter, out bool handled);

		void ExecuteCommand(ICommand command, object parameter, out bool handled);
	}
}
