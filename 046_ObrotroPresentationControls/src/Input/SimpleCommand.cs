#region Using Directives

using System;
using System.Windows.Input;

#endregion

namespace Obrotro.Presentation.Input
{
    /// <summary>
    /// A command that runs a delegate. It can always execute and ignores the command parameter.
    /// </summary>
    public sealed class SimpleCommand : ICommand
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleCommand"/> class.
        /// </summary>
        /// <param name="executeAction">Delegate to execute when Execute is called on the command.</param>
        public SimpleCommand(Action executeAction)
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
        /// Runs the delegate.
        /// </summary>
        /// <param name="parameter">Not used.</param>
        public void Execute(object parameter)
        {
            this.ExecuteAction();
        }

        #endregion

        #region Private Methods

        private Action ExecuteAction { get; }

        #endregion
    }
}
