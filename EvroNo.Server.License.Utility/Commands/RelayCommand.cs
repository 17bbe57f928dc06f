/*
 * Wraps a delegate, with an optional predicate, as a WPF ICommand so a view model can expose
 * methods to buttons. Its enabled state is re-queried whenever WPF's CommandManager suggests it.
 */
using System;
using System.Windows.Input;

namespace EvroNo.Server.License.Utility.Commands
{
    // This optional class helps to associate View's Button controls with ViewModel. 
    // This class is not part of .Net framework

    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        { }


        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // Fails at construction rather than later, when the command is first executed.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled; for example, new
            // RelayCommand(Activate) returns true for any parameter.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Subscribers are handed straight to CommandManager, so buttons refresh whenever WPF
            // requeries.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

}
