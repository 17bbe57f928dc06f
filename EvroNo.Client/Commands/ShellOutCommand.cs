/*
 * Starts a process whose file name is the text of the command parameter and ignores any failure to
 * start it.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace EvroNo.Client.Commands
{
    public class ShellOutCommand : ICommand
    {
        public void Execute(object parameter)
        {
            // A null parameter becomes an empty name, which Process.Start rejects; the empty catch
            // below swallows that error.
            var path = (parameter ?? "").ToString();
            try
            {
                // With ErrorDialog set to false and an empty catch, a failed start shows nothing
                // at all to the user.
                var prc = new Process
                {
                    EnableRaisingEvents = false,
                    StartInfo =
                        {
                            FileName = path,
                            WindowStyle = ProcessWindowStyle.Normal,
                            ErrorDialog = false
                        }
                };

                prc.Start();
            }
            catch (Exception)
            {
            }
        }

        public bool CanExecute(object parameter)
        {
            // Available for any non-null parameter.
            return (parameter != null);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
