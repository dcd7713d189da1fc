#region Using Directives

using System;
using System.Windows.Input;

#endregion

namespace Obrotro.Presentation.Input
{
    /// <summary>
    /// A command that runs a delegate with the command parameter, typed as <typeparamref name="T"/>.
    /// It can always execute.
    /// </summary>
    /// <typeparam name="T">The type of the command parameter.</typeparam>
    public sealed class SimpleCommand<T> : ICommand
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleCommand{T}"/> class.
        /// </summary>
        /// <param name="executeAction">Delegate to execute, with the command parameter, when Execute is called on the command.</param>
        public SimpleCommand(Action<T> executeAction)
        {
            this.ExecuteAction = executeAction ?? throw new ArgumentNullException(nameof(executeAction));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute. The
        /// command can always execute, so this is never raised.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Returns true: the command can always execute.
        /// </summary>
        /// <param name="parameter">Not used.</param>
        /// <returns>true.</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs the delegate with the command parameter. A null parameter is passed as the default
        /// value of <typeparamref name="T"/>; a parameter of another type throws InvalidCastException.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public void Execute(object parameter)
        {
            this.ExecuteAction(parameter == null ? default(T) : (T)parameter);
        }

        #endregion

        #region Private Methods

        private Action<T> ExecuteAction { get; }

        #endregion
    }
}
