using System;
using System.Windows.Input;
using USBFT.Commands;

namespace USBFT.Model
{
    /// <summary>
    ///     A command whose sole purpose is to relay its functionality 
    ///     to other objects by invoking delegates. 
    ///     The default return value for the CanExecute method is 'true'.
    /// </summary>
    /// <typeparam name="T">Specifies the type of parameter passed to the command.</typeparam>
    public class RelayCommand<T> : ICommand
    {
        private readonly Predicate<T> _canExecute;
        private readonly Action<T> _execute;

        /// <summary>
        ///     Raised when the command manager suggests a requery.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // RequerySuggested keeps only weak references to its handlers, so whoever subscribes
            // must keep its handler alive.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RelayCommand{T}" /> class
        ///     that can always execute.
        /// </summary>
        /// <param name="execute">
        ///     The execution logic.
        /// </param>
        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
            // The chained constructor has already checked for null and set both fields before this
            // line runs.
            _execute = execute;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RelayCommand{T}" /> class.
        /// </summary>
        /// <param name="execute">
        ///     The execution logic.
        /// </param>
        /// <param name="canExecute">
        ///     The execution status logic.
        /// </param>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        ///     Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // The parameter is cast straight to T. A null parameter with a value-type T, or a
            // parameter of another type, throws instead of returning false.
            return _canExecute == null || _canExecute((T)parameter);
        }

        /// <summary>
        ///     Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            // The same cast rule as CanExecute applies here.
            _execute((T)parameter);
        }
    }
    /// <summary>
    /// A command whose sole purpose is to relay its functionality 
    /// to other objects by invoking delegates. 
    /// The default return value for the CanExecute method is 'true'.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Predicate<object> _canExecute;
        private readonly Action<object> _execute;

        /// <summary>
        /// Raised when RaiseCanExecuteChanged is called.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Each handler joins both WPF's requery event and the private event, so it fires on
            // WPF requeries and on RaiseCanExecuteChanged. Remove must undo both the same way.
            add
            {
                CommandManager.RequerySuggested += value;
                this.CanExecuteChangedInternal += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
                this.CanExecuteChangedInternal -= value;
            }
        }

        private event EventHandler CanExecuteChangedInternal;

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class
        /// that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
            // The chained constructor has already checked execute and stored it.
            _execute = execute;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // With no predicate, the command can always execute.
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// Raises the CanExecuteChanged event.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // Only handlers added through CanExecuteChanged are reached. WPF's global requery is
            // not triggered from here.
            EventRaiser.Raise(this.CanExecuteChangedInternal, this);
        }
    }
}
