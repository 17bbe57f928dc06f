using System;
using System.Windows;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Server.Maintenance.Utility.Interfaces;

namespace EvroNo.Server.Maintenance.Utility.Services {
    /// <summary>
    /// A service used for manipulating windows
    /// </summary>
    public class WindowService : IWindowService {
        #region Public methods

        /// <summary>
        /// Shows the window with the specified view model as a dialog
        /// </summary>
        /// <typeparam name="T" />
        public bool? ShowDialog<T>(IWindow window, T viewModel) where T : IWindowViewModel {
            // Null callbacks leave both the closing and closed callbacks unset.
            return ShowDialog(window, viewModel, null);
        }

        /// <summary>
        /// Shows the window with the specified view model as a dialog
        /// </summary>
        /// <typeparam name="T" />
        public bool? ShowDialog<T>(IWindow window, T viewModel, Action<T> onWindowClosing) where T : IWindowViewModel {
            return ShowDialog(window, viewModel, onWindowClosing, null);
        }

        /// <summary>
        /// Shows the window with the specified view model as a dialog
        /// </summary>
        /// <typeparam name="T" />
        public bool? ShowDialog<T>(IWindow window, T viewModel, Action<T> onWindowClosing, Action<T> onWindowClosed) where T : IWindowViewModel {
            // ShowWindow repeats this wiring, so keep the two in step. The data context is set
            // before the window is shown so bindings start against the view model.
            window.DataContext = viewModel;

            // Put the window on the view model
            viewModel.Close += (sender, e) => window.Close();

            // During the view's closing event handle view model closing
            window.Closing += (sender, e) => {
                // Check if the view model is allowing close
                e.Cancel = viewModel.OnClosing();

                // Execute the window closing event
                if (!e.Cancel && onWindowClosing != null) {
                    // Runs only when OnClosing returned false, meaning the view model allowed the
                    // close. A true result cancels the close and skips this callback.
                    onWindowClosing(viewModel);
                }
            };

            // Hook up the closed event
            if (onWindowClosed != null) {
                // Closed fires after the window has closed, so this callback cannot stop the
                // close.
                window.Closed += (sender, e) => onWindowClosed(viewModel);
            }

            // Show the window
            return window.ShowDialog();
        }

        /// <summary>
        /// Shows the window with the specified view model
        /// </summary>
        /// <typeparam name="T" />
        public void ShowWindow<T>(IWindow window, T viewModel) where T : IWindowViewModel {
            ShowWindow(window, viewModel, null);
        }

        /// <summary>
        /// Shows the window with the specified view model
        /// </summary>
        /// <typeparam name="T" />
        public void ShowWindow<T>(IWindow window, T viewModel, Action<T> onWindowClosing) where T : IWindowViewModel {
            ShowWindow(window, viewModel, onWindowClosing, null);
        }

        /// <summary>
        /// Shows the window with the specified view model
        /// </summary>
        /// <typeparam name="T" />
        public void ShowWindow<T>(IWindow window, T viewModel, Action<T> onWindowClosing, Action<T> onWindowClosed) where T : IWindowViewModel {
            // Unlike ShowDialog, this returns right after Show, so both callbacks run later when
            // the window is closed.
            window.DataContext = viewModel;

            // Put the window on the view model
            viewModel.Close += (sender, e) => window.Close();

            // During the view's closing event handle view model closing
            window.Closing += (sender, e) => {
                // Check if the view model is allowing close
                e.Cancel = viewModel.OnClosing();

                // Execute the window closing event
                if (!e.Cancel && onWindowClosing != null) {
                    onWindowClosing(viewModel);
                }
            };

            // Hook up the closed event
            if (onWindowClosed != null) {
                window.Closed += (sender, e) => onWindowClosed(viewModel);
            }

            // Show the window
            window.Show();
        }

        /// <summary>
        /// Shows a message box displaying the specified message
        /// </summary>
        public void ShowMessage(string message, string caption) {
            // Shows a single OK button with no icon and discards the result.
            MessageBox.Show(message, caption, MessageBoxButton.OK);
        }

        /// <summary>
        /// Shows a message box displaying the specified message and buttons
        /// </summary>
        public GenericMessageBoxResult ShowMessage(string message, string caption, GenericMessageBoxButton buttons) {
            return ShowMessage(message, caption, buttons, GenericMessageBoxIcon.Information);
        }

        /// <summary>
        /// Shows a message box displaying the specified message and icon
        /// </summary>
        public GenericMessageBoxResult ShowMessage(string message, string caption, GenericMessageBoxButton buttons, GenericMessageBoxIcon icon) {
            MessageBoxButton msgButton;
            // Any unlisted button value falls back to OK.
            switch (buttons) {
                case GenericMessageBoxButton.Ok:
                    msgButton = MessageBoxButton.OK;
                    break;
                case GenericMessageBoxButton.OkCancel:
                    msgButton = MessageBoxButton.OKCancel;
                    break;
                case GenericMessageBoxButton.YesNo:
                    msgButton = MessageBoxButton.YesNo;
                    break;
                case GenericMessageBoxButton.YesNoCancel:
                    msgButton = MessageBoxButton.YesNoCancel;
                    break;
                default:
                    msgButton = MessageBoxButton.OK;
                    break;
            }

            MessageBoxImage img = MessageBoxImage.Asterisk;
            // Only Information and Error are mapped. Any other icon keeps the Asterisk default.
            switch (icon) {
                case GenericMessageBoxIcon.Information:
                    img = MessageBoxImage.Asterisk;
                    break;
                case GenericMessageBoxIcon.Error:
                    img = MessageBoxImage.Stop;
                    break;
            }

            MessageBoxResult res = MessageBox.Show(message, caption, msgButton, img);
            // OK has no case of its own and, like any unlisted result, maps to Ok.
            switch (res) {
                case MessageBoxResult.Cancel:
                    return GenericMessageBoxResult.Cancel;
                case MessageBoxResult.Yes:
                    return GenericMessageBoxResult.Yes;
                case MessageBoxResult.No:
                    return GenericMessageBoxResult.No;
                default:
                    return GenericMessageBoxResult.Ok;
            }
        }

        /// <summary>
        /// Invokes the specified action on the specified window's dispatcher thread
        /// </summary>
        /// <param name="window">The window to operate on</param>
        /// <param name="action">The action to invoke</param>
        public void Invoke(IWindow window, Action action) {
            // Dispatcher.Invoke runs the action on the window's thread and blocks the caller until
            // it finishes.
            window.Dispatcher.Invoke(action);
        }

        #endregion
    }
}
