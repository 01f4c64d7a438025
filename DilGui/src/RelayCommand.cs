using System;
using System.Linq;
using System.Windows.Input;

namespace DilGui
{
    /// <summary>
    /// Simple class to link commands in the main View to the main model
    /// </summary>
    public class RelayCommand : ICommand
        {
            #region Fields
            /// <summary>
            /// Required. The constructor rejects null, so Execute can call this without a check.
            /// </summary>
            private readonly Action<object> _execute;
            /// <summary>
            /// Optional. When null, the command is always executable.
            /// </summary>
            private readonly Predicate<object> _canExecute;
            #endregion Fields

            #region Constructors
            /// <summary>
            /// A class to simplify relaying commands from the View to the Main model.
            /// In particular, for menu items.
            /// </summary>
            /// <param name="execute">Reference to method for running command.</param>
            public RelayCommand(Action<object> execute)
                : this(execute, null)
            {
                 
            }

            /// <summary>
            /// A class to simplify relaying commands from the View to the Main model.
            /// In particular, for menu items.
            /// </summary>
            /// <param name="execute">Reference to method for running command.</param>
            /// <param name="canExecute">Reference to method for determining if a command
            /// can be executed.</param>
            public RelayCommand(Action<object> execute, Predicate<object> canExecute)
            {
                // Rejecting null here means a bad binding fails when the command is created, not
                // when a user clicks.
                if (execute == null)
                {
                    throw new ArgumentNullException("execute");
                }
                _execute = execute;
                _canExecute = canExecute;
            }
            #endregion Constructors

            #region ICommand Interface Members
            /// <summary>
            /// Return a value indicating if an execution can take place
            /// </summary>
            /// <param name="parameter">Object to use for comparison for
            /// determining if the command can be executed.
            /// </param>
            /// <returns></returns>
            [System.Diagnostics.DebuggerStepThrough]
            public bool CanExecute(object parameter)
            {
                // A null predicate means enabled. Otherwise the predicate decides for the given
                // parameter.
                return _canExecute == null ? true : _canExecute(parameter);
            }

            /// <summary>
            /// Event implementation for the requset when an execution should
            /// occur.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                // Handlers go to WPF's CommandManager, so CanExecute is re-queried whenever WPF
                // suggests a requery, such as after input or focus changes. This class has no way
                // to raise the event itself.
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            /// <summary>
            /// Method for running the command
            /// </summary>
            /// <param name="parameter">Parameter for command</param>
            public void Execute(object parameter)
            {
                // The parameter is passed through unchanged from the binding's CommandParameter.
                _execute(parameter);
            }
            #endregion ICommand Interface Members
        }
}
