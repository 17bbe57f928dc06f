/*
 * Opens the About window as a dialog through the window service whenever the command runs; the
 * command is always enabled.
 */
using System;
using System.Windows.Input;
using EvroNo.Client.ViewModels;
using EvroNo.Client.Windows;
using Ninject;

namespace EvroNo.Client.Commands
{
    /// <summary>
    /// Shows the About window with the client's and the server's versions.
    /// </summary>
    public class ShowAboutCommand : ICommand
    {
        private readonly IWindowService _windowService;

        public ShowAboutCommand(IWindowService windowService)
        {
            _windowService = windowService;
        }

        public void Execute(object parameter)
        {
            // The view model is resolved from the Ninject kernel at each call, while the window
            // service comes in through the constructor.
            _windowService.ShowDialog(new AboutWindow(), App.Kernel.Get<AboutViewModel>());
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
