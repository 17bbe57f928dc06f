/*
 * Declares how windows and message boxes are shown for a view model. Each ShowDialog or ShowWindow
 * overload attaches the view model to a window, with optional callbacks that run when the window
 * is closing and once it has closed. ShowMessage uses the shared message-box enums from
 * EvroNo.Common.
 */
using System;
using EvroNo.Common;
using EvroNo.Common.Interfaces;

namespace EvroNo.Server.License.Utility.Interfaces
{
    public interface IWindowService
    {
        bool? ShowDialog<T>(IWindow window, T viewModel) where T : IWindowViewModel;
        bool? ShowDialog<T>(IWindow window, T viewModel, Action<T> onWindowClosing) where T : IWindowViewModel;
        bool? ShowDialog<T>(IWindow window, T viewModel, Action<T> onWindowClosing, Action<T> onWindowClosed) where T : IWindowViewModel;

        void ShowWindow<T>(IWindow window, T viewModel) where T : IWindowViewModel;
        void ShowWindow<T>(IWindow window, T viewModel, Action<T> onWindowClosing) where T : IWindowViewModel;
        void ShowWindow<T>(IWindow window, T viewModel, Action<T> onWindowClosing, Action<T> onWindowClosed) where T : IWindowViewModel;

        void ShowMessage(string message, string caption);

        GenericMessageBoxResult ShowMessage(string message, string caption, GenericMessageBoxButton buttons);

        GenericMessageBoxResult ShowMessage(string message, string caption, GenericMessageBoxButton buttons, GenericMessageBoxIcon icon);
        /// <summary>
        /// Runs an action on the dispatcher of the given window.
        /// </summary>
        void Invoke(IWindow window, Action action);
    }
}
