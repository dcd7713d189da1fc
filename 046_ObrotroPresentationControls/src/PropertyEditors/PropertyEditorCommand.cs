#region Using Directives

using System;
using System.Windows.Input;

#endregion

namespace Obrotro.Presentation.Controls.PropertyEditors
{
    /// <summary>
    /// A delegate command that allows creating a command from delegates.
    /// Command status updates are raised by calling <see cref="Update" />.
    /// </summary>
    internal sealed class PropertyEditorCommand : ICommand
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PropertyEditorCommand class that can always execute.
        /// </summary>
        /// <param name="executeAction">Delegate to execute when Execute is called on the command.</param>
        public PropertyEditorCommand(Action executeAction) : this(executeAction, null) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="PropertyEditorCommand" /> class.
        /// </summary>
        /// <param name="executeAction">The execute action.</param>
        /// <param name="canExecuteFunc">The can execute function.</param>
        public PropertyEditorCommand(Action executeAction, Func<bool> canExecuteFunc)
        {
            this.ExecuteAction = executeAction;
            // Null is accepted here and means the command can always execute.
            this.CanExecuteFunc = canExecuteFunc;
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">
        ///     Data used by the command.  If the command does not require data to be passed, this object can
        ///     be set to null.
        /// </param>
        /// <returns>
        ///     true if this command can be executed; otherwise, false.
        /// </returns>
        bool ICommand.CanExecute(object parameter)
        {
            // A missing check means the command is always allowed to run. The command parameter is
            // ignored, so the check sees only the state it captures itself.
            return this.CanExecuteFunc == null || this.CanExecuteFunc();
        }

        /// <summary>
        ///     Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        ///     Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">
        ///     Data used by the command.  If the command does not require data to be passed, this object can
        ///     be set to null.
        /// </param>
        void ICommand.Execute(object parameter)
        {
            // The command parameter is ignored because the action takes no arguments.
            this.ExecuteAction();
        }

        /// <summary>
        ///     Raises the CanExecuteChanged event from this command.
        /// </summary>
        public void Update()
        {
            // This is the only place CanExecuteChanged is raised, so bound buttons and menu items
            // re-check the status only after Update is called.
            this.OnCanExecuteChanged();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the execute action.
        /// </summary>
        /// <value>The execute action.</value>
        private Action ExecuteAction { get; }

        /// <summary>
        /// Gets the can execute function.
        /// </summary>
        /// <value>The can execute function.</value>
        private Func<bool> CanExecuteFunc { get; }

        /// <summary>
        /// Raises the subscribers to CanExecuteChanged.
        /// </summary>
        private void OnCanExecuteChanged()
        {
            // The delegate is read once, so with no subscribers this does nothing, and a handler
            // removed between the check and the call causes no exception.
            this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
