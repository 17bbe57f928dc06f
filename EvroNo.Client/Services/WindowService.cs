/*
 * Shows windows and message boxes on behalf of view models. The shorter ShowDialog and ShowWindow
 * overloads pass null for the callbacks they lack and end in the four-argument forms. Those forms
 * set the view model as DataContext, close the window when the view model raises Close, and let
 * the view model veto a close through OnClosing before the optional closing callback runs, with an
 * optional callback after the window has closed. ShowDialog blocks until the window closes, while
 * ShowWindow returns at once. ShowMessage translates the generic button, icon and result enums to
 * and from the WPF MessageBox ones.
 */
using System.Windows;
using EvroNo.Client.Interfaces;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using MessageBoxButton = System.Windows.MessageBoxButton;
using System;

namespace EvroNo.Client.Services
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
            window.DataContext = viewModel;
            // window.Close raises Closing, so a close requested by the view model still goes
            // through its own OnClosing check.
            viewModel.Close += (sender, e) => window.Close();
            window.Closing += (sender, e) =>
            {
                // A true result from OnClosing cancels the close, and onWindowClosing then runs
                // only when the close goes ahead.
                e.Cancel = viewModel.OnClosing();
                if (!e.Cancel && onWindowClosing != null)
                {
                    onWindowClosing(viewModel);
                }
            };
            if (onWindowClosed != null)
            {
                window.Closed += (sender, e) => onWindowClosed(viewModel);
            }
            // Blocks until the window is closed, and returns whatever result the window's
            // ShowDialog reports.
            return window.ShowDialog();
        }

        public void ShowWindow<T>(IWindow window, T viewModel) where T : IWindowViewModel
        {
            ShowWindow(window, viewModel, null);
        }

        public void ShowWindow<T>(IWindow window, T viewModel, Action<T> onWindowClosing)
            where T : IWindowViewModel
        {
            ShowWindow(window, viewModel, onWindowClosing, null);
        }

        public void ShowWindow<T>(IWindow window, T viewModel, Action<T> onWindowClosing, Action<T> onWindowClosed)
            where T : IWindowViewModel
        {
            window.DataContext = viewModel;
            viewModel.Close += (sender, e) => window.Close();
            window.Closing += (sender, e) =>
            {
                e.Cancel = viewModel.OnClosing();
                if (!e.Cancel && onWindowClosing != null)
                {
                    onWindowClosing(viewModel);
                }
            };
            if (onWindowClosed != null)
            {
                window.Closed += (sender, e) => onWindowClosed(viewModel);
            }
            // Show returns immediately, so the closing and closed callbacks run later, when the
            // window is actually closed.
            window.Show();
        }

        public void ShowMessage(string message, string caption)
        {
            // Only an OK button is shown, and the result is discarded.
            MessageBox.Show(message, caption, MessageBoxButton.OK);
        }

        public GenericMessageBoxResult ShowMessage(string message, string caption, GenericMessageBoxButton buttons)
        {
            return ShowMessage(message, caption, buttons, GenericMessageBoxIcon.Information);
        }

        public GenericMessageBoxResult ShowMessage(string message, string caption, GenericMessageBoxButton buttons, GenericMessageBoxIcon icon)
        {
            MessageBoxButton button;
            // Ok and any value not listed fall through to a single OK button.
            switch (buttons)
            {
                case GenericMessageBoxButton.OkCancel:
                    button = MessageBoxButton.OKCancel;
                    break;
                case GenericMessageBoxButton.YesNo:
                    button = MessageBoxButton.YesNo;
                    break;
                case GenericMessageBoxButton.YesNoCancel:
                    button = MessageBoxButton.YesNoCancel;
                    break;
                default:
                    button = MessageBoxButton.OK;
                    break;
            }

            // Asterisk is the starting value, so icon values not listed keep the information look.
            MessageBoxImage messageBoxIcon = MessageBoxImage.Asterisk;
            switch (icon)
            {
                case GenericMessageBoxIcon.Information:
                    messageBoxIcon = MessageBoxImage.Asterisk;
                    break;
                case GenericMessageBoxIcon.Warning:
                    messageBoxIcon = MessageBoxImage.Exclamation;
                    break;
                case GenericMessageBoxIcon.Error:
                    messageBoxIcon = MessageBoxImage.Hand;
                    break;
            }

            var result = MessageBox.Show(message, caption, button, messageBoxIcon);

            // Only Cancel, Yes and No are mapped; OK, None and any other result become Ok.
            switch (result)
            {
                case MessageBoxResult.Cancel:
                    return GenericMessageBoxResult.Cancel;
                case MessageBoxResult.Yes:
                    return GenericMessageBoxResult.Yes;
                case MessageBoxResult.No:
                    return GenericMessageBoxResult.No;
            }

            return GenericMessageBoxResult.Ok;
        }

        public void Invoke( IWindow window, Action action)
        {
            // Dispatcher.Invoke runs the action synchronously on the window's dispatcher thread
            // and blocks the caller until it finishes.
            window.Dispatcher.Invoke(action);
        }
    }
}
