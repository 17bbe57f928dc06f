/*
 * Holds one toolbar entry: a caption and image from ViewModel, the command to run, and an optional
 * parameter passed to it.
 */
using System.Windows.Input;

namespace EvroNo.Client.ViewModels
{
	public class CommandViewModel : ViewModel
	{
		public CommandViewModel() { }

		public CommandViewModel(string displayName, string imageUrl, ICommand command)
		{
			DisplayName = displayName;
			ImageUrl = imageUrl;
			Command = command;
		}

		public ICommand Command { get; set; }
		public object CommandParameter { get; set; }
	}
}
