using System;
using System.Threading.Tasks;

namespace Obrotro.Presentation.Controls.PropertyEditors
{
    /// <summary>
    /// A <see cref="PropertyEditorPage"/> for use with a <see cref="Wizard"/>.
    /// </summary>
    public sealed class WizardPage :
        PropertyEditorPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WizardPage"/> class.
        /// </summary>
        public WizardPage()
        {
            // Each page builds its own four buttons, with itself as owner and OnButtonUpdated as
            // callback. The wizard reads them through SelectedPage, so only the selected page's
            // buttons feed the wizard's.
            BackButton = new PropertyEditorPageButton(
                PropertyEditorButtonId.Back,
                this,
                OnButtonUpdated);

            // The id must match the property it is stored in, because the wizard pairs
            // SelectedPage.NextButton with its own NextButton by property, not by id.
            NextButton = new PropertyEditorPageButton(
                PropertyEditorButtonId.Next,
                this,
                OnButtonUpdated);

            // Passed to UpdateFinishButton for the selected page alongside an always-true flag.
            FinishButton = new PropertyEditorPageButton(
                PropertyEditorButtonId.Finish,
                this,
                OnButtonUpdated);

            // Same pattern for Cancel. It is read by UpdateCancelButton for the selected page
            // only.
            CancelButton = new PropertyEditorPageButton(
                PropertyEditorButtonId.Cancel,
                this,
                OnButtonUpdated);

            // Called last, after all four buttons exist.
            SetInitializationComplete();
        }

        /// <summary>
        /// Gets the <see cref="Wizard"/> that displays this <see cref="WizardPage"/>, or <c>null</c> if this <see cref="WizardPage"/> is
        /// not owned by a <see cref="Wizard"/>.
        /// </summary>
        /// <remarks>
        /// Equivalent to <c>(<see cref="Wizard"/>)<see cref="PropertyEditorPage.Owner"/></c>
        /// </remarks>
        public new Wizard Owner => (Wizard)base.Owner;

        // IsCompleted

        /// <summary>
        /// Gets a value that indicates whether this <see cref="WizardPage"/> has been completed by the user.
        /// </summary>
        public bool IsCompleted
        {
            // Getter and setter pass the same property expression to the base store, so both must
            // keep naming IsCompleted.
            get => Get<bool>(() => IsCompleted);
            // Assembly-internal setter. Wizard recomputes this value for every page on each
            // SelectedPageIndex change, so a value set elsewhere holds only until the next change.
            internal set => Set(() => IsCompleted, value);
        }

        // BackButton

        /// <summary>
        /// Gets the Back button that represents the <see cref="PropertyEditorButtonId.Back"/> button of its owning <see cref="Wizard"/>
        /// when this <see cref="WizardPage"/> is in the <see cref="Wizard.SelectedPageButtons"/> collection of its owning
        /// <see cref="Wizard"/>. This property may have the same value for multiple instances of <see cref="WizardPage"/> class.
        /// </summary>
        public PropertyEditorPageButton BackButton { get; }

        // NextButton

        /// <summary>
        /// Gets the Next button that represents the <see cref="PropertyEditorButtonId.Next"/> button of its owning <see cref="Wizard"/>
        /// when this <see cref="WizardPage"/> is in the <see cref="Wizard.SelectedPageButtons"/> collection of its owning
        /// <see cref="Wizard"/>. This property may have the same value for multiple instances of <see cref="WizardPage"/> class.
        /// </summary>
        public PropertyEditorPageButton NextButton { get; }

        // FinishButton

        /// <summary>
        /// Gets the Finish button that represents the <see cref="PropertyEditorButtonId.Finish"/> button of its owning <see
        /// cref="Wizard"/> when this <see cref="WizardPage"/> is in the <see cref="Wizard.SelectedPageButtons"/> collection of its
        /// owning <see cref="Wizard"/>. This property may have the same value for multiple instances of <see cref="WizardPage"/> class.
        /// </summary>
        public PropertyEditorPageButton FinishButton { get; }

        // CancelButton

        /// <summary>
        /// Gets the Cancel button that represents the <see cref="PropertyEditorButtonId.Cancel"/> button of its owning <see cref="Wizard"/>
        /// when this <see cref="WizardPage"/> is in the <see cref="Wizard.SelectedPageButtons"/> collection of its owning
        /// <see cref="Wizard"/>. This property may have the same value for multiple instances of <see cref="WizardPage"/> class.
        /// </summary>
        public PropertyEditorPageButton CancelButton { get; }

        // PreviewBackFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="BackAction"/> when the user clicks the Back button. The
        /// delegate returns <c>true</c> to continue with execution of the command or <c>false</c> to stop execution of the command.
        /// Depending on the current state of the control, the delegate may be invoked even if the command can’t be executed at the time
        /// (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<WizardPage, bool> PreviewBackFunc { get; set; }

        // PreviewNextFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="NextAction"/> when the user clicks the Next button. The
        /// delegate returns <c>true</c> to continue with execution of the command or <c>false</c> to stop execution of the command.
        /// Depending on the current state of the control, the delegate may be invoked even if the command can’t be executed at the time
        /// (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<WizardPage, bool> PreviewNextFunc { get; set; }

        // PreviewFinishFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="FinishAction"/> when the user clicks the Finish button. The
        /// delegate returns <c>true</c> to continue with execution of the command or <c>false</c> to stop execution of the command.
        /// Depending on the current state of the control, the delegate may be invoked even if the command can’t be executed at the time
        /// (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<WizardPage, bool> PreviewFinishFunc { get; set; }

        // PreviewCancelFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="CancelAction"/> when the user clicks the Cancel button. The
        /// delegate returns <c>true</c> to continue with execution of the command or <c>false</c> to stop execution of the command.
        /// Depending on the current state of the control, the delegate may be invoked even if the command can’t be executed at the time
        /// (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<WizardPage, bool> PreviewCancelFunc { get; set; }

        // PreviewBackFuncAsync

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="BackAction"/> when user clicks the Back button. The delegate
        /// returns a <see cref="Task{TResult}"/> containing <c>true</c> to continue with execution of the command or containing
        /// <c>false</c> to stop execution of the command. Depending on the current state of the control, the delegate may be invoked even
        /// if the command can’t be executed at the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<WizardPage, Task<bool>> PreviewBackFuncAsync { get; set; }

        // PreviewNextFuncAsync

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="NextAction"/> when the user clicks the Next button. The
        /// delegate returns a <see cref="Task{TResult}"/> containing <c>true</c> to continue with execution of the command or containing
        /// <c>false</c> to stop execution of the command. Depending on the current state of the control, the delegate may be invoked even
        /// if the command can’t be executed at the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<WizardPage, Task<bool>> PreviewNextFuncAsync { get; set; }

        // PreviewFinishFuncAsync

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="FinishAction"/> when the user clicks the Finish button. The
        /// delegate returns a <see cref="Task{TResult}"/> containing <c>true</c> to continue with execution of the command or containing
        /// <c>false</c> to stop execution of the command. Depending on the current state of the control, the delegate may be invoked even
        /// if the command can’t be executed at the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<WizardPage, Task<bool>> PreviewFinishFuncAsync { get; set; }

        // PreviewCancelFuncAsync

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="CancelAction"/> when the user clicks the Cancel button. The
        /// delegate returns a <see cref="Task{TResult}"/> containing <c>true</c> to continue with execution of the command or containing
        /// <c>false</c> to stop execution of the command. Depending on the current state of the control, the delegate may be invoked even
        /// if the command can’t be executed at the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<WizardPage, Task<bool>> PreviewCancelFuncAsync { get; set; }

        // BackAction

        /// <summary>
        /// Gets or sets the delegate that is invoked when the user clicks the Back button.
        /// </summary>
        public Action<WizardPage> BackAction { get; set; }

        // NextAction

        /// <summary>
        /// Gets or sets the delegate that is invoked when the user clicks the Next button.
        /// </summary>
        public Action<WizardPage> NextAction { get; set; }

        // FinishAction

        /// <summary>
        /// Gets or sets the delegate that is invoked when the user clicks the Finish button.
        /// </summary>
        public Action<WizardPage> FinishAction { get; set; }

        // CancelAction

        /// <summary>
        /// Gets or sets the delegate that is invoked when the user clicks the Cancel button.
        /// </summary>
        public Action<WizardPage> CancelAction { get; set; }

        // UpdateAction

        /// <summary>
        /// Gets or sets the delegate that is used to update the content of this page.
        /// </summary>
        public Action<WizardPage> UpdateAction { get; set; }

        /// <inheritdoc/>
        public override void Update()
        {
            // The wizard calls this on every page its Back/Next scans pass, including during
            // button refreshes. UpdateAction can therefore run often and before the page is shown,
            // and its effect on IsSelectable is read right after.
            PropertyEditorHelper.InvokeCallback(UpdateAction, this);
        }

        // ContentFunc

        /// <summary>
        /// Gets or sets the delegate that is used to provide the content of this page. This member overrides <see
        /// cref="PropertyEditorPage.ContentFunc"/>.
        /// </summary>
        public new Func<WizardPage, object> ContentFunc { get; set; }

        // PreviewDeselectFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before this page is deselected. The delegate returns <c>true</c> to continue handling
        /// the selection operation or <c>false</c> to stop handling the selection operation.
        /// </summary>
        public Func<WizardPage, bool> PreviewDeselectFunc { get; set; }

        // PreviewSelectFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before this page is selected. The delegate returns <c>true</c> to continue handling
        /// the selection operation or <c>false</c> to stop handling the selection operation.
        /// </summary>
        public Func<WizardPage, bool> PreviewSelectFunc { get; set; }

        // DeselectedAction

        /// <summary>
        /// Gets or sets the delegate that is invoked after this page is deselected.
        /// </summary>
        public Action<WizardPage> DeselectedAction { get; set; }

        // SelectedAction

        /// <summary>
        /// Gets or sets the delegate that is invoked after this page is selected.
        /// </summary>
        public Action<WizardPage> SelectedAction { get; set; }

        /// <inheritdoc cref="ContentFunc"/>
        protected override object InvokeContentCallback()
        {
            // ContentFunc hides the base member, so this override makes the typed delegate supply
            // the content. The cast gives null the type object to match the delegate's result.
            return PropertyEditorHelper.InvokeCallback(ContentFunc, this, (object)null);
        }

        /// <inheritdoc cref="PreviewDeselectFunc"/>
        internal override bool InvokePreviewDeselectCallback()
        {
            // true, the value that means continue, is passed as the helper's third argument,
            // matching the meaning of a true result.
            return PropertyEditorHelper.InvokeCallback(PreviewDeselectFunc, this, true);
        }

        /// <inheritdoc cref="PreviewSelectFunc"/>
        internal override bool InvokePreviewSelectCallback()
        {
            // A false result from PreviewSelectFunc stops the selection operation before this page
            // becomes selected.
            return PropertyEditorHelper.InvokeCallback(PreviewSelectFunc, this, true);
        }

        /// <inheritdoc cref="DeselectedAction"/>
        internal override void InvokeDeselectedCallback()
        {
            // Runs after deselection and cannot veto it. Only PreviewDeselectFunc can stop the
            // change.
            PropertyEditorHelper.InvokeCallback(DeselectedAction, this);
        }

        /// <inheritdoc cref="SelectedAction"/>
        internal override void InvokeSelectedCallback()
        {
            // Runs after selection. By then the wizard has already recomputed IsCompleted for the
            // new index.
            PropertyEditorHelper.InvokeCallback(SelectedAction, this);
        }
    }
}
