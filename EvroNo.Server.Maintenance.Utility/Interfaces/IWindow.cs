/*
 * Describes a window by its data context, dispatcher, show, modal show, close and activate calls,
 * its Closing and Closed events and four WPF presentation settings, letting IWindowService work
 * with any class that provides these members.
 */
namespace EvroNo.Server.Maintenance.Utility.Interfaces
{
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Threading;

	public interface IWindow
	{
		#region Properties

		object DataContext { get; set; }

		Dispatcher Dispatcher { get; }
		
		#endregion

		#region Methods
		
		void Show();

		bool? ShowDialog();

		void Close();

		bool Activate();

		#endregion

		#region Events

		event System.EventHandler Closed;

		event CancelEventHandler Closing;

		#endregion

		#region Presentation Properties

		WindowStyle WindowStyle { get; set; }

		Visibility Visibility { get; set; }

		WindowState WindowState { get; set; }

		bool Topmost { get; set; }

		#endregion
	}
}
