/*
 * Contract for showing windows modally or modelessly, showing message boxes, and an Invoke call
 * that takes an action together with a window. Each window is given a view model constrained to
 * IWindowViewModel, and optional callbacks typed on that view model cover the window's closing and
 * closed moments. Message boxes use the shared GenericMessageBox button, icon and result types.
 */
namespace EvroNo.Server.Maintenance.Utility.Interfaces
{
	#region Using Directives

	using System;
	using EvroNo.Common;
	using EvroNo.Common.Interfaces;

	#endregion

	/// <summary>
	/// Service to simplify the showing and closing windows and dialog boxes.
	/// Allows a very clear separation of behavior from representation.
	/// </summary>
	public interface IWindowService
	{
		#region Methods

		bool? ShowDialog<T>(IWindow window, T viewModel)
			where T : IWindowViewModel;

		bool? ShowDialog<T>(IWindow window, T viewModel, Action<T> onWindowClosing)
			where T : IWindowViewModel;

		/// <summary>
		/// Each shorter overload drops trailing callbacks from this one, down to the view model
		/// alone.
		/// </summary>
		bool? ShowDialog<T>(IWindow window, T viewModel, Action<T> onWindowClosing, Action<T> onWindowClosed)
			where T : IWindowViewModel;
		
		void ShowWindow<T>(IWindow window, T viewModel)
			where T : IWindowViewModel;

		void ShowWindow<T>(IWindow window, T viewModel, Action<T> onWindowClosing)
			where T : IWindowViewModel;

		void ShowWindow<T>(IWindow window, T viewModel, Action<T> onWindowClosing, Action<T> onWindowClosed)
			where T : IWindowViewModel;

		void ShowMessage(string message, string caption);

		GenericMessageBoxResult ShowMessage(string message, string caption, GenericMessageBoxButton buttons);

		GenericMessageBoxResult ShowMessage(
			string message, string caption, GenericMessageBoxButton buttons, GenericMessageBoxIcon icon);

		void Invoke(IWindow window, Action action);

		#endregion
	}
}
