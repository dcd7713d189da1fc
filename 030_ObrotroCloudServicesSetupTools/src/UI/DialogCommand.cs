using System;
using System.Windows.Input;

namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// A command whose availability is set by its owner.
    /// </summary>
    public sealed class DialogCommand : ICommand
    {
        private readonly Action _executeAction;
        private bool _canExecute = true;

        public DialogCommand(Action executeAction)
        {
            _executeAction = executeAction ?? throw new ArgumentNullException(nameof(executeAction));
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Whether the command can run; bound buttons follow a change.
        /// </summary>
        public bool CanExecute
        {
            get => _canExecute;
            set
            {
                if (_canExecute != value)
                {
                    _canExecute = value;
                    CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        bool ICommand.CanExecute(object parameter) => CanExecute;

        void ICommand.Execute(object parameter)
        {
            if (CanExecute)
            {
                _executeAction();
            }
        }
    }
}
