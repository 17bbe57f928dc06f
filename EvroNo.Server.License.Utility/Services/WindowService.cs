/*
 * Shows windows and message boxes in WPF. The shorter ShowDialog and ShowWindow overloads pass
 * null callbacks down to the four-argument forms. Those forms set the view model as data context,
 * let the view model's Close event close the window, ask the view model's OnClosing whether to
 * cancel, and run the caller's callbacks. Message boxes use MessageBox, with the shared button,
 * icon and result enums mapped to and from their WPF equivalents.
 */
using System;
using System.Windows;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Server.License.Utility.Interfaces;

namespace EvroNo.Server.License.Utility.Services
{
    public class WindowService : IWindowService
    {
        public bool? ShowDialog<T>(IWindow window, T viewModel) where T : IWindowViewModel
        {
            return ShowDialog(window, viewModel, null);
        }

        public bool? ShowDialog<T>(IWindow window, T viewModel, Action<T> onWindowClosing) where T : IWindowViewModel
        {
            return ShowDialog(window, viewModel, onWindowClosing, null);
        }

        public bool? ShowDialog<T>(IWindow window, T viewModel, Action<T> onWindowClosing, Action<T> onWindowClosed) where T : IWindowViewModel
        {
            // All handlers are attached before ShowDialog because that call blocks until the
            // window closes; anything attached afterwards would miss this window's closing.
            window.DataContext = viewModel;
            // A close request from the view model goes through Window.Close, so the Closing
            // handler below can still cancel it.
            viewModel.Close += delegate { window.Close(); };
            window.Closing += delegate(object sender, System.ComponentModel.CancelEventArgs e)
            {
                // If OnClosing returns true the window stays open and onWindowClosing is not run.
                // The base WindowViewModel returns false, so closing goes ahead and
                // onWindowClosing is called if given.
                e.Cancel = viewModel.OnClosing();
                if (!e.Cancel && onWindowClosing != null)
                { 
                    onWindowClosing(viewModel);
                }
            };

            if (onWindowClosed != null)
            {
                window.Closed += delegate
                {
                    onWindowClosed(viewModel);
                };
            } 

            // Returns only after the window has closed, yielding WPF's dialog result.
            return window.ShowDialog();
        }

        public void ShowWindow<T>(IWindow window, T viewModel) where T : IWindowViewModel
        {
            ShowWindow(window, viewModel, null);
        }

        public void ShowWindow<T>(IWindow window, T viewModel, Action<T> onWindowClosing) where T : IWindowViewModel
        {
            ShowWindow(window, viewModel, onWindowClosing, null);
        }

        public void ShowWindow<T>(IWindow window, T viewModel, Action<T> onWindowClosing, Action<T> onWindowClosed) where T : IWindowViewModel
        {
            // The wiring is the same as in ShowDialog, but Show returns at once, so the callbacks
            // run later from the window's events.
            window.DataContext = viewModel;
            viewModel.Close += delegate { window.Close(); };

            window.Closing += delegate(object sender, System.ComponentModel.CancelEventArgs e)
            {
                e.Cancel = viewModel.OnClosing();
                if (!e.Cancel && onWindowClosing != null)
                {
                    onWindowClosing(viewModel);
                }
            };

            if (onWindowClosed != null)
            {
                window.Closed += delegate
                {
                    onWindowClosed(viewModel);
                };
            }
            window.Show();
        }

        public void ShowMessage(string message, string caption)
        {
            // Shows only an OK button with no icon, and the user's response is discarded.
            MessageBox.Show(message, caption, MessageBoxButton.OK);
        }

        public GenericMessageBoxResult ShowMessage(string message, string caption, GenericMessageBoxButton buttons)
        {
            // Defaults the icon to Information.
            return ShowMessage(message, caption, buttons, GenericMessageBoxIcon.Information);
        }

        /// <summary>
        /// Only Warning changes the icon; Information and any other value show the Asterisk image.
        /// </summary>
        public GenericMessageBoxResult ShowMessage(string message, string caption, GenericMessageBoxButton buttons, GenericMessageBoxIcon icon)
        {
            MessageBoxButton messageBoxButtons;
            // Ok and any value not listed fall to the default single OK button.
            switch (buttons)
            {
                case GenericMessageBoxButton.OkCancel:
                    messageBoxButtons = MessageBoxButton.OKCancel;
                    break;
                case GenericMessageBoxButton.YesNo:
                    messageBoxButtons = MessageBoxButton.YesNo;
                    break;
                case GenericMessageBoxButton.YesNoCancel:
                    messageBoxButtons = MessageBoxButton.YesNoCancel;
                    break;
                default:
                    messageBoxButtons = MessageBoxButton.OK;
                    break;
            }

            var messageBoxImage = MessageBoxImage.Asterisk;
            switch (icon)
            {
                case GenericMessageBoxIcon.Information:
                    messageBoxImage = MessageBoxImage.Asterisk;
                    break;
                case GenericMessageBoxIcon.Warning:
                    messageBoxImage = MessageBoxImage.Exclamation;
                    break;
            }

            var messageBoxResult = MessageBox.Show(message, caption, messageBoxButtons, messageBoxImage);

            GenericMessageBoxResult result;
            // Only Cancel, Yes and No are mapped by name; OK and any other result, such as None,
            // come back as Ok.
            switch (messageBoxResult)
            {
                case MessageBoxResult.Cancel:
                    result = GenericMessageBoxResult.Cancel;
                    break;
                case MessageBoxResult.Yes:
                    result = GenericMessageBoxResult.Yes;
                    break;
                case MessageBoxResult.No:
                    result = GenericMessageBoxResult.No;
                    break;
                default:
                    result = GenericMessageBoxResult.Ok;
                    break;
            }

            return result;
        }

        public void Invoke(IWindow window, Action action)
        {
            // Dispatcher.Invoke runs the action synchronously on the thread that owns the window
            // and blocks the caller until it finishes, so work on another thread can reach the
            // window's controls.
            window.Dispatcher.Invoke(action);
        }
    }
}
