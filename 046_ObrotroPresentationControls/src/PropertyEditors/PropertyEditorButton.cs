using Obrotro.Presentation.Input;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obrotro.Presentation.Controls.PropertyEditors
{
    /// <summary>
    /// Represents a property editor button.
    /// </summary>
    public sealed class PropertyEditorButton : ObservableBase
    {
        internal PropertyEditorButton(PropertyEditorButtonId id, Func<Task> executeAction, bool isEnabled, bool isVisible, string text, Action action)
        {
            Id = id;
            ExecuteAction = executeAction;
            DefaultText = text;
            UpdatedAction = action;

            // The command's can-execute tracks ActualIsEnabled, not IsEnabled, so page and owner
            // overrides decide whether it runs.
            Command = new PropertyEditorCommand(async () => await Execute(), () => ActualIsEnabled);

            IsEnabled = isEnabled;
            IsVisible = isVisible;

            // Changes to the requested values go to the owner through UpdatedAction, which
            // recomputes the Actual values.
            WhenPropertyChanges(() => IsEnabled, _ => UpdatedAction());
            WhenPropertyChanges(() => IsVisible, _ => UpdatedAction());
            WhenPropertyChanges(() => Text, _ => UpdatedAction());
            // Refreshes the command's can-execute state when the effective enabled value changes.
            WhenPropertyChanges(() => ActualIsEnabled, _ => ((PropertyEditorCommand)Command).Update());

            // Runs the registered handlers once so the Actual values and command state match the
            // initial settings.
            InvokeAllRegisteredActions();
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public PropertyEditorButtonId Id { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the button is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the button is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get { return Get(() => IsEnabled); }
            set { Set(() => IsEnabled, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the button is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the button is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get { return Get(() => IsVisible); }
            set { Set(() => IsVisible, value); }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get { return Get(() => Text); }
            set { Set(() => Text, value); }
        }

        internal string DefaultText { get; }

        /// <summary>
        /// Gets a value indicating whether the button is actually enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the button is actually enabled; otherwise, <c>false</c>.
        /// </value>
        public bool ActualIsEnabled
        {
            get { return Get(() => ActualIsEnabled); }
            internal set { Set(() => ActualIsEnabled, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the button is actually visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the button is actually visible; otherwise, <c>false</c>.
        /// </value>
        public bool ActualIsVisible
        {
            get { return Get(() => ActualIsVisible); }
            internal set { Set(() => ActualIsVisible, value); }
        }

        /// <summary>
        /// Gets the text that is actually displayed.
        /// </summary>
        /// <value>
        /// The text that is actually displayed.
        /// </value>
        public string ActualText
        {
            get { return Get(() => ActualText); }
            internal set { Set(() => ActualText, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the button is the displayed defult button.
        /// </summary>
        /// <value>
        /// <c>true</c> if the button is the displayed default button; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefault
        {
            get { return Get(() => IsDefault); }
            internal set { Set(() => IsDefault, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the button has the focus trigger.
        /// </summary>
        /// <value>
        /// <c>true</c> if the button has the focus trigger; otherwise, <c>false</c>.
        /// </value>
        public bool FocusTrigger
        {
            get { return Get(() => FocusTrigger); }
            private set { Set(() => FocusTrigger, value); }
        }

        /// <summary>
        /// Sets the focus trigger of this button to a true.
        /// </summary>
        public void Focus()
        {
            // Setting true then false sends two change notifications, so a binding reacts to the
            // rising edge and every call can fire again.
            FocusTrigger = true;
            FocusTrigger = false;
        }

        /// <summary>
        /// Executes this button.
        /// </summary>
        /// <returns>A task that supports asynchronous execution.</returns>
        public Task Execute()
        {
            return ExecuteAction();
        }

        /// <summary>
        /// Gets a command that executes this button.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public ICommand Command { get; }

        internal void Update()
        {
            UpdatedAction();
        }

        Func<Task> ExecuteAction { get; }

        Action UpdatedAction { get; }
    }
}
