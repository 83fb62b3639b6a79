using System;
using System.Windows.Input;

namespace Utilities.MVVM
{
    /// <summary>
    /// A command that runs a delegate with a parameter of type <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">The type of the command parameter.</typeparam>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        /// <summary>
        /// Creates a command that can run while <paramref name="canExecute"/> returns true
        /// (always, if it is null).
        /// </summary>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Raised when WPF asks commands to check again whether they can run.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Returns whether the command can run.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(ToParameter(parameter));
        }

        /// <summary>
        /// Runs the command.
        /// </summary>
        public void Execute(object parameter)
        {
            execute(ToParameter(parameter));
        }

        // A null parameter (WPF passes one before CommandParameter is bound) becomes default(T).
        private static T ToParameter(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }
}
