/*
 * Backs an error dialog with Retry, Cancel and Abort commands. Each command records its choice in
 * Result and closes the window, with true for Retry and false for the other two, so callers read
 * Result to tell Cancel from Abort.
 */
using System.Windows.Input;
using EvroNo.Client.Commands;

namespace EvroNo.Client.ViewModels
{
    public class ErrorViewModel:WindowViewModel
    {
        public ErrorViewModel(string message, string title)
        {
            DisplayName = title;
            Message = message;
            RetryCommand = new RelayCommand(p =>
            {
                Result = ErrorWindowResults.Retry;
                OnClose(true);
            });
            CancelCommand = new RelayCommand(p=>
            {
                Result=ErrorWindowResults.Cancel;
                OnClose(false);
            });
            AbortCommand = new RelayCommand(p =>
            {
                Result = ErrorWindowResults.Abort;
                OnClose(false);
            });
        }

        public string Message { get; private set; }

        public ICommand RetryCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand AbortCommand { get; private set; }
        /// <summary>
        /// Keeps the enum's default value if the window closes without any of the three commands.
        /// </summary>
        public ErrorWindowResults Result { get; private set; }
    }
}
